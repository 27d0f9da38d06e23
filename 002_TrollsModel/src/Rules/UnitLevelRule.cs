/*
 * Serializable per-level stats of a unit: health, speed, costs, damage, bonuses, abilities, AI
 * entries, upgrades, stats and triggers. PostProcess runs the shared post-processing on the whole
 * object, then passes the Abilities and AI dictionaries to PostProcessUtil together with this
 * level's Index. ToString prints Name, Index, the PlayerEntity block and the Upgrades list.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TrollsModel.Rules
{
    [ProtoContract(SkipConstructor = true)]
    public class UnitLevelRule : IIndexedRule, ILevelUpgradeRule, INamedRule, IPlayerEntityRule, IPostProcess
    {
        [ProtoMember(1)] public string Name { get; set; }
        [ProtoMember(2)] public int Index { get; set; }
        [ProtoMember(3)] public EnemyUnitLevelRule Enemy;
        [ProtoMember(4)] public PlayerUnitLevelRule Player;
        [ProtoMember(5)] public int Health;
        [ProtoMember(6)] public float Speed;
        [ProtoMember(7)] public float RegenerationDelay;
        [ProtoMember(8)] public int RegenerationHealthPerSecond;
        [ProtoMember(29)] public float CriticalChance { get; set; }
        [ProtoMember(30)] public int InitialRechargeTime { get; set; }
        [ProtoMember(31)] public int RechargeTime { get; set; }
        [ProtoMember(32)] public int MojoCost { get; set; }
        /// <summary>
        /// GemCost satisfies IPlayerEntityRule but is fixed at 0. Its setter discards values, and
        /// it has no ProtoMember, so it is never serialized.
        /// </summary>
        public int GemCost { get { return 0; } set {} }
        [ProtoMember(10)] public int HealthLeech;
        [ProtoMember(11)] public float HealthLeechFactor;
        [ProtoMember(12)] public Dictionary<string, AbilityRule> Abilities;
        [ProtoMember(13)] public float AttackSpeedBonus;
        [ProtoMember(14)] public float MoveSpeedBonus;
        [ProtoMember(15)] public float DamageBonus;
        [ProtoMember(34)] public int Damage { get; set; }
        [ProtoMember(19)] public int ReflectMeleeDamage;
        [ProtoMember(35)] public List<LevelUpgradeRule> Upgrades { get; set; }
        [ProtoMember(36)] public List<LevelStatRule> Stats { get; set; }
        [ProtoMember(37)] public List<TriggerRule> Triggers { get; set; }
        [ProtoMember(23)] public List<string> BuffImmunities;
        [ProtoMember(24)] public float Lifetime;
        [ProtoMember(25)] public float MinimumHealth;
        [ProtoMember(26)] public float LeapHeight;
        [ProtoMember(28)] public Dictionary<string, AIRule> AI;

        /// <summary>
        /// The whole-object pass runs before the two dictionary passes, and both dictionaries
        /// receive the same Index.
        /// </summary>
        public void PostProcess()
        {
            PostProcessUtil.PostProcess(this);
            PostProcessUtil.PostProcessDictionaryName(Abilities, Index);
            PostProcessUtil.PostProcessDictionaryName(AI, Index);
        }

        /// <summary>
        /// The output contains a line break before the closing brace, because the Upgrades part is
        /// written by ToStringUtil.AppendList.
        /// </summary>
        public override string ToString()
        {
            return ToStringUtil.ToString(this);
        }
    }
}
