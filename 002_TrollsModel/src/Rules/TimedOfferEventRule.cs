/*
 * Serializable offer settings. ToString prints both factors as percentages, so a PriceFactor of
 * 0.5 shows as 50%.
 */
using ProtoBuf;

namespace TrollsModel.Rules
{
    [ProtoContract(SkipConstructor = true)]
    public class TimedOfferEventRule
    {
        [ProtoMember(1)] public LocationType Location;
        [ProtoMember(2)] public float PriceFactor;
        [ProtoMember(3)] public float OfferFactor;

        public override string ToString()
        {
            return string.Format("{0} {1}%, {2}%", Location, PriceFactor*100, OfferFactor*100);
        }
    }
}
