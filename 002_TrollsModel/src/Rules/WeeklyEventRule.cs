/*
 * Decides whether a date falls in a recurring weekly window: a day-of-week range that is active in
 * one week out of every Weeks weeks.
 */
using System;
using ProtoBuf;

namespace TrollsModel.Rules
{
    [ProtoContract(SkipConstructor = true)]
    public class WeeklyEventRule : IEventTime
    {
        /// <summary>
        /// DateTime ticks are 100 ns, so 7×24×3600×10,000,000 = 6,048,000,000,000 ticks make one
        /// week.
        /// </summary>
        private const long WeeklyDivider = 6048000000000L;

        [ProtoMember(1)] public int FromDayOfWeek { get; set; }
        [ProtoMember(2)] public int ToDayOfWeek { get; set; }
        [ProtoMember(3)] public int Weeks { get; set; }
        [ProtoMember(4)] public int WeekNumber { get; set; }

        public static int FindWeeksSinceOrigin(DateTime dateTime)
        {
            return (int) (dateTime.Ticks / WeeklyDivider);
        }

        /// <summary>
        /// Days are numbered 1 (Monday) to 7 (Sunday) by remapping Sunday from 0 to 7. Weeks must
        /// not be zero, or the modulo throws DivideByZeroException.
        /// </summary>
        public bool AvailableAt(DateTime dateTime)
        {
            int day = (int)dateTime.DayOfWeek;
            if (day == 0)
            {
                day = 7;
            }
            return (FindWeeksSinceOrigin(dateTime) % Weeks) == WeekNumber && InRange(day);
        }

        /// <summary>
        /// When From is greater than To, the range wraps past Sunday: From 6 and To 2 match days 6,
        /// 7, 1 and 2.
        /// </summary>
        private bool InRange(int day)
        {
            if (FromDayOfWeek > ToDayOfWeek)
            {
                return (day >= FromDayOfWeek) || (day <= ToDayOfWeek);
            }
            return ((FromDayOfWeek <= day) && (day <= ToDayOfWeek));
        }

        public override string ToString()
        {
            return string.Format("Days: {0}-{1} in week {2}/{3}", FromDayOfWeek, ToDayOfWeek, WeekNumber, Weeks);
        }
    }
}
