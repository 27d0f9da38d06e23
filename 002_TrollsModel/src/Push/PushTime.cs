/*
 * Protobuf push schedule: either an offset from now or a clock time some days ahead, chosen by
 * FromNow.
 */
using System;
using ProtoBuf;

namespace TrollsModel.Push
{
	[ProtoContract]
	public class PushTime
	{
		[ProtoMember(1)]
		public int Days;
		[ProtoMember(2)]
		public int Hours;
		[ProtoMember(3)]
		public int Minutes;
		[ProtoMember(4)]
		public int Seconds;
		[ProtoMember(5)]
		public bool FromNow;

		public DateTime Time(DateTime now)
		{
			if (FromNow)
			{
				return TimeFromNow(now);
			}
			return TimeOfDay(now);
		}

		public DateTime TimeFromNow(DateTime now)
		{
			DateTime time = now.AddDays(Days);
			time = time.AddHours(Hours);
			time = time.AddMinutes(Minutes);
			return time.AddSeconds(Seconds);
		}

		/// <summary>
		/// Shifts the date by Days and sets the clock to Hours:Minutes:Seconds, so 10:30 with Days
		/// 1 and Hours 9 gives 09:00 the next day. Clock values out of range throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public DateTime TimeOfDay(DateTime now)
		{
			now = now.AddDays(Days);
			return new DateTime(now.Year, now.Month, now.Day, Hours, Minutes, Seconds);
		}
	}
}
