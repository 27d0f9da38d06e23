/*
 * Decides whether a date falls inside a yearly month/day window, which may wrap past the end of
 * the year.
 */
using System;
using ProtoBuf;

namespace TrollsModel.Rules
{
    [ProtoContract(SkipConstructor = true)]
    public class YearlyEventRule : IEventTime
    {
        [ProtoMember(1)] public int FromMonth { get; set; }
        [ProtoMember(2)] public int FromDay { get; set; }
        [ProtoMember(3)] public int ToMonth { get; set; }
        [ProtoMember(4)] public int ToDay { get; set; }

        public override string ToString()
        {
            return string.Format("Dates: {0:00}{1:00}-{2:00}{3:00}", FromMonth, FromDay, ToMonth, ToDay);
        }

        /// <summary>
        /// Month bounds are checked first, then the day limits in the first and last month, and the
        /// year is ignored. For a window from 12/20 to 1/5, Dec 25 passes and Jan 10 fails because
        /// 10 &gt; ToDay. When From and To are the same month, FromDay must not exceed ToDay, or no
        /// date matches.
        /// </summary>
        public bool AvailableAt(DateTime dateTime)
        {
            int month = dateTime.Month;
            int day = dateTime.Day;
            if (FromMonth <= ToMonth)
            {
                if (month < FromMonth || month > ToMonth)
                {
                    return false;
                }
            }
            else
            {
                if (month < FromMonth && month > ToMonth)
                {
                    return false;
                }
            }
            if (month == FromMonth && day < FromDay)
            {
                return false;
            }
            if (month == ToMonth && day > ToDay)
            {
                return false;
            }
            return true;
        }
    }
}
