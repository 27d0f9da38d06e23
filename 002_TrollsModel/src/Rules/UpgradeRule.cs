/*
 * Serializable definition of an upgrade with its levels, type and localization keys. PostProcess
 * resolves Name to an UpgradeId enum member and its numeric Id, then runs the shared
 * post-processing. Four UI keys are built lazily from TypeName or Name and cached on first read.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace TrollsModel.Rules
{
    [ProtoContract(SkipConstructor = true)]
    public class UpgradeRule : IContainsLevels<UpgradeLevelRule>, ILocalizedDesc, ILocalizedName, INamedRule, IPostProcess
    {
        [ProtoMember(1)] public string Name { get; set; }
        [ProtoMember(2)] public List<UpgradeLevelRule> Levels { get; set; }
        [ProtoMember(3)] public int StartingLevel;
        [ProtoMember(4)] public UpgradeType Type;
        [ProtoMember(5)] public string UpgradedEntityName;
        [ProtoMember(6)] public string NameLocalizationKey { get; set; }
        [ProtoMember(7)] public bool AutoLevel { get; set; }
        [ProtoMember(8)] public string DescLocalizationKey { get; set; }

        /// <summary>
        /// Each cached key is rebuilt only while it is null or empty. Once set, it does not follow
        /// later changes to Type or Name.
        /// </summary>
        private string unlockKey;
        public string UnlockKey
        {
            get
            {
                if (string.IsNullOrEmpty(unlockKey))
                {
                    unlockKey = "ACTION_UNLOCK_" + TypeName;
                }
                return unlockKey;
            }
        }

        private string upgradeKey;
        public string UpgradeKey
        {
            get
            {
                if (string.IsNullOrEmpty(upgradeKey))
                {
                    upgradeKey = "ACTION_UPGRADE_" + TypeName;
                }
                return upgradeKey;
            }
        }

        private string upgradeTitleKey;
        public string UpgradeTitleKey
        {
            get
            {
                if (string.IsNullOrEmpty(upgradeTitleKey))
                {
                    // Name "Wall" gives "WALL_UPGRADE_TITLE". A null Name throws
                    // NullReferenceException on first read.
                    upgradeTitleKey = Name.ToUpper() + "_UPGRADE_TITLE";
                }
                return upgradeTitleKey;
            }
        }

        private string unlockTitleKey;
        public string UnlockTitleKey
        {
            get
            {
                if (string.IsNullOrEmpty(unlockTitleKey))
                {
                    unlockTitleKey = Name.ToUpper() + "_UNLOCK_TITLE";
                }
                return unlockTitleKey;
            }
        }

        [ProtoMember(10)] public UpgradeId UpgradeId;
        [ProtoMember(11)] public int Id;
        [ProtoMember(12)] public bool ComingSoon { get; set; }

        private string typeName;
        public string TypeName
        {
            get
            {
                if (string.IsNullOrEmpty(typeName))
                {
                    // Enum.GetName returns null for a value that is not a defined UpgradeType
                    // member, and ToUpper then throws. UnlockKey and UpgradeKey both depend on
                    // this name.
                    typeName = Enum.GetName(typeof(UpgradeType), Type).ToUpper();
                }
                return typeName;
            }
        }

        public void PostProcess()
        {
            // Name must match an UpgradeId member name exactly, including case, or Enum.Parse
            // throws ArgumentException. UpgradeId and Id are set before PostProcessUtil runs.
            UpgradeId = (UpgradeId) Enum.Parse(typeof (UpgradeId), Name);
            Id = (int) UpgradeId;
            PostProcessUtil.PostProcess(this);
        }

        /// <summary>
        /// Prints Name, NameLocalizationKey and DescLocalizationKey.
        /// </summary>
        public override string ToString()
        {
            return ToStringUtil.ToString(this);
        }
    }
}
