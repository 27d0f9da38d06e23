/*
 * Describes one ability as a protobuf-serialized record: its timing values, melee ranges, speed
 * and damage bonuses, targeting, chance, the ApplyEffectRule lists Effects, OnCast and OnFinished,
 * and condition and parameter objects. Setting Name also fills VisualName while VisualName is
 * still empty. PostProcess hands the rule to PostProcessUtil.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TrollsModel.Rules
{
	[ProtoContract(SkipConstructor = true)]
	public class AbilityRule : ILevel, ILocalizedName, INamedRule, IPostProcess, ITargetingRule
	{
		/// <summary>
		/// With SkipConstructor, protobuf-net runs neither this constructor nor the field
		/// initializers below when deserializing. Chance = 1 and MultiAction = 1 therefore hold
		/// only for instances built in code.
		/// </summary>
		public AbilityRule()
		{
			Chance = 1.0f;
		}

		private string name = null;

		[ProtoMember(1)]
		public string Name
		{
			get { return name; }
			set
			{
				name = value;
				// Example: Name "Fireball" with VisualName null sets VisualName to "Fireball". A
				// null or empty Name, or a VisualName that is already set, leaves VisualName as it
				// was.
				if (!string.IsNullOrEmpty(value) && string.IsNullOrEmpty(VisualName))
				{
					VisualName = value;
				}
			}
		}

		[ProtoMember(20)]
		public TargetingRule Targeting { get; set; }

		[ProtoMember(21)]
		public float Chance { get; set; }


		[ProtoMember(32)] public int Level { get; set; }
		[ProtoMember(33)] public string NameLocalizationKey { get; set; }

		[ProtoMember(3)] public float ChargeUp = 0f;
		[ProtoMember(4)] public float Duration = 0f;
		[ProtoMember(5)] public float Cooldown = 0f;
		[ProtoMember(6)] public float CastTime = 0f;
		[ProtoMember(7)] public int MultiAction = 1;
		[ProtoMember(8)] public float FinishTime = 0f;
		[ProtoMember(10)] public float MeleeFrontRange;
		[ProtoMember(11)] public float MeleeBackRange;
		[ProtoMember(12)] public float AttackSpeedBonus = 0f;
		[ProtoMember(13)] public float MoveSpeedBonus = 0f;
		[ProtoMember(14)] public float DamageBonus = 0f;
		[ProtoMember(15)] public List<ApplyEffectRule> Effects = null;
		[ProtoMember(16)] public List<ApplyEffectRule> OnFinished = null;
		[ProtoMember(17)] public float InitCooldown = 0f;
		[ProtoMember(18)] public bool Continuous = false;
		[ProtoMember(19)] public float ContinuousTickDuration;
		[ProtoMember(23)] public List<ApplyEffectRule> OnCast = null;
		[ProtoMember(25)] public string Logic;
		[ProtoMember(26)] public string VisualName;
		[ProtoMember(27)] public AbilityConditionRule Condition = null;
		[ProtoMember(28)] public AbilityParametersSwapLaneRule SwapLaneParameters = null;
		[ProtoMember(29)] public AbilityParametersPlayAnimationRule PlayAnimationParameters = null;
		[ProtoMember(30)] public AbilityConditionRule While = null;
		[ProtoMember(31)] public int ContinuousTickCount = 0;
		[ProtoMember(34)] public float RandomInitCooldown = 0f;
		[ProtoMember(35)] public float RandomCooldown = 0f;
		[ProtoMember(36)] public float GlobalCooldown = 0f;

		public void PostProcess()
		{
			PostProcessUtil.PostProcess(this, "");
		}

		public override string ToString()
		{
			return ToStringUtil.ToString(this, null);
		}
	}
}
