/*
 * Holds ad network configuration read through protobuf: offer wall weights, plus ordered lists of
 * video and interstitial networks. FindRandomOfferWall gets the total weight from the
 * OfferWallWeightSum property, draws a number below that total and walks the dictionary to pick a
 * network. Each network's chance is therefore its weight over the total. ToString renders all
 * three collections for logging and copes with null or empty ones.
 */
namespace TrollsModel.Ads
{
    using System;
    using System.Collections.Generic;
    using ProtoBuf;
    using System.Text;

    [ProtoContract(SkipConstructor = true)]
    public class ConfigurationData
    {
        [ProtoMember(1)]
        public Dictionary<AdNetwork, int> OfferWallWeights;

        [ProtoMember(2)]
        public List<AdNetwork> VideoAdPriorities;

        [ProtoMember(3)]
        public List<AdNetwork> InterstitialAdPriorities;

        public ConfigurationData()
        {
        }

        /// <summary>
        /// This is a cumulative walk. With weights A=2 and B=3 the sum is 5 and the draw is 0 to 4;
        /// draws below 2 land on A and draws from 2 to 4 land on B, and the split stays the same in
        /// whatever order the dictionary yields the entries. A zero sum draws 0, and no running sum
        /// ever exceeds it, so Unknown comes back. OfferWallWeights must not be null here.
        /// </summary>
        public AdNetwork FindRandomOfferWall()
        {
            int randomWeightedIndex = new Random().Next(OfferWallWeightSum);
            int currentSum = 0;

            foreach (KeyValuePair<AdNetwork, int> network in OfferWallWeights)
            {
                currentSum += network.Value;
                if (randomWeightedIndex < currentSum)
                {
                    return network.Key;
                }
            }

            return AdNetwork.Unknown;
        }

        private int OfferWallWeightSum
        {
            get
            {
                int sum = 0;
                foreach (int networkWeight in OfferWallWeights.Values)
                {
                    sum += networkWeight;
                }
                return sum;
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Configuration={");

            sb.Append("  OfferWallWeights=[");
            if (OfferWallWeights != null && OfferWallWeights.Count > 0)
            {
                foreach (KeyValuePair<AdNetwork, int> weight in OfferWallWeights)
                {
                    sb.Append(weight.Key).Append("=").Append(weight.Value).Append(",");
                }
                // Drops the trailing comma after the last entry. The guard means an empty or null
                // collection keeps its opening bracket.
                sb.Length--;
            }
            sb.Append("]").AppendLine();

            sb.Append("  VideoAdPriorities=[");
            if (VideoAdPriorities != null && VideoAdPriorities.Count > 0)
            {
                foreach (AdNetwork network in VideoAdPriorities)
                {
                    sb.Append(network).Append(",");
                }
                sb.Length--;
            }
            sb.AppendLine("]");

            sb.Append("  InterstitialAdPriorities=[");
            if (InterstitialAdPriorities != null && InterstitialAdPriorities.Count > 0)
            {
                foreach (AdNetwork network in InterstitialAdPriorities)
                {
                    sb.Append(network).Append(",");
                }
                sb.Length--;
            }
            sb.AppendLine("]");

            sb.AppendLine("}");

            return sb.ToString();
        }
    }
}
