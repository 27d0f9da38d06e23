/*
 * Serializable pairing of an upgrade name with a level. ToString prints Level before UpgradeName,
 * the order in which ToStringUtil checks them.
 */
using ProtoBuf;

namespace TrollsModel.Rules
{
    [ProtoContract(SkipConstructor = true)]
    public class UpgradeUnlockRule : ILevel, IUpgradeName
    {
        [ProtoMember(1)] public string UpgradeName { get; set; }
        [ProtoMember(2)] public int Level { get; set; }

        public override string ToString()
        {
            return ToStringUtil.ToString(this);
        }
    }
}
