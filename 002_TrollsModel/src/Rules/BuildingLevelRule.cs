/*
 * Describes one level of a building: its currency rate and capacity, per-currency storage, mojo at
 * level start, prefab level, stats and upgrades, with a multi-line summary text.
 */
using System;
using System.Collections.Generic;

namespace TrollsModel.Rules
{
	[ProtoBuf.ProtoContract(SkipConstructor = true)]
	public class BuildingLevelRule : IIndexedRule, ILevelUpgradeRule, INamedRule, IPostProcess {
		[ProtoBuf.ProtoMember(1)]
		public Currency Currency;
		[ProtoBuf.ProtoMember(2)]
		public float CurrencyPerSecond;

		[ProtoBuf.ProtoMember(3)]
		public int CurrencyCapacity;

		[ProtoBuf.ProtoMember(4)]
		public Dictionary<Currency, int> Storage = null;

		[ProtoBuf.ProtoMember(8)]
		public string Name { get; set; }

		[ProtoBuf.ProtoMember(9)]
		public int Index { get; set; }

		[ProtoBuf.ProtoMember(7)]
		public int MojoAtLevelStart;

		[ProtoBuf.ProtoMember(12)]
		public int PrefabLevel;

		[ProtoBuf.ProtoMember(13)]
		public int CurrencyId;

		[ProtoBuf.ProtoMember(14)]
		public List<LevelStatRule> Stats { get; set; }

		[ProtoBuf.ProtoMember(15)]
		public List<LevelUpgradeRule> Upgrades { get; set; }

		public override string ToString()
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			if (this.CurrencyPerSecond > 0f)
			{
				// The per-second rate is scaled to an hour and rounded with Math.Round's default
				// round-half-to-even. For example, 0.5 per second prints 1800, then the Currency
				// name, then "Per Hour".
				text.Append(Math.Round(CurrencyPerSecond * 3600f)).Append(" ").Append(Currency).AppendLine(" Per Hour");
			}

			if (this.CurrencyCapacity > 0)
			{
				text.Append(CurrencyCapacity).Append(" ").Append(Currency).AppendLine(" Capacity");
			}

			if (this.Storage != null && this.Storage.Count > 0)
			{
				foreach (var s in this.Storage)
				{
					text.Append(s.Value).Append(" ").Append(s.Key).AppendLine(" Storage");
				}
			}

			if (this.MojoAtLevelStart > 0)
			{
				text.Append(MojoAtLevelStart).AppendLine(" Mojo at Level Start");
			}

			// PrefabLevel is always printed, even when zero, unlike the conditional lines above.
			text.Append(this.PrefabLevel).AppendLine(" PrefabLevel");
			
			return text.ToString();
		}

		public void PostProcess()
		{
			// CurrencyId stores the enum's integer value and is set before PostProcessUtil runs,
			// so it reflects Currency at post-process time.
			CurrencyId = (int)Currency;
			PostProcessUtil.PostProcess(this, "");
		}
	}
}
