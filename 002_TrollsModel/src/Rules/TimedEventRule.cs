/*
 * Describes a named timed event whose availability comes from an optional yearly date window or an
 * optional weekly day window. The optional Offer part is printed but is never consulted for
 * availability.
 */
using System;
using ProtoBuf;

namespace TrollsModel.Rules
{
    [ProtoContract(SkipConstructor = true)]
    public class TimedEventRule : IEventTime, INamedRule
    {
        [ProtoMember(1)] public string Name { get; set; }
        [ProtoMember(2)] public TimedEventType Type { get; set; }
        [ProtoMember(3)] public int DaysSinceAccountCreation { get; set; }
        [ProtoMember(4)] public int DaysSinceLastPremiumPurchase { get; set; }
        [ProtoMember(6)] public YearlyEventRule Yearly;
        [ProtoMember(7)] public WeeklyEventRule Weekly;
        [ProtoMember(8)] public TimedOfferEventRule Offer;

        /// <summary>
        /// Type is always followed by ", " and so is each present part. The Length -= 2 therefore
        /// always trims exactly one trailing separator before the closing brace.
        /// </summary>
        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("{")
                .Append(Name).Append(", ")
                .Append(Type).Append(", ");
            if (Yearly != null)
            {
                sb.Append("Yearly=").Append(Yearly).Append(", ");
            }
            if (Weekly != null)
            {
                sb.Append("Weekly=").Append(Weekly).Append(", ");
            }
            if (Offer != null)
            {
                sb.Append("Offer=").Append(Offer).Append(", ");
            }
            sb.Length -= 2;
            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// Yearly takes precedence, and Weekly is then ignored. With neither part set, the event is
        /// available at every date.
        /// </summary>
        public bool AvailableAt(DateTime dateTime)
        {
            if (Yearly != null)
            {
                return Yearly.AvailableAt(dateTime);
            }
            return Weekly == null || Weekly.AvailableAt(dateTime);
        }
    }
}
