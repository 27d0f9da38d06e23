/*
 * Tracks which units, spells and ultimates fill an army's slots, stored as name lists serialized
 * by protobuf. Initialize copies a rule's default lists, then tops up each list with names of
 * available rules through CreateNames and AddAvailableIfMissing. The lookup methods map between
 * slot positions and entity names. GetEntityName reads a slot for an upgrade type. GetRuleIndex
 * sends an upgrade rule to the list for its type and finds the slot that holds its entity.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TrollsModel.Rules;
using ProtoBuf;

namespace TrollsModel
{
	[ProtoContract]
	public class ArmyData : INamedRule
    {
		/// <summary>
		/// The constructor argument is only an initial capacity. Slot counts come from the rule
		/// maxima in Initialize.
		/// </summary>
		[ProtoMember(1)]
	    public List<string> Units = new List<string>(5);

		[ProtoMember(3)] 
		public List<string> Spells = new List<string>(2);

		[ProtoMember(4)] 
		public List<string> Ultimates = new List<string>(1);

		[ProtoMember(2)]
		public string Name { get; set; }

		public ArmyData()
		{
		}

		/// <summary>
		/// Missing rule leaves the army untouched. Default lists are copied, so filling slots below
		/// leaves the rule's lists as they are.
		/// </summary>
		public void Initialize(ArmyRule rule, List<UnitRule> availableUnits, List<SpellRule> availableSpells, List<SpellRule> availableUltimates)
		{
			if( rule == null )
			{
				return;
			}
			if( rule.DefaultUnits != null )
			{
				Units = new List<string>(rule.DefaultUnits);
			}
			if( rule.DefaultSpells != null )
			{
				Spells = new List<string>(rule.DefaultSpells);
			}
			if( rule.DefaultUltimates != null )
			{
				Ultimates = new List<string>(rule.DefaultUltimates);
			}
			// Each name list is newly built, so AddAvailableIfMissing can remove names from it
			// without altering the rule lists passed in.
			List<string> availableUnitNames = CreateNames(availableUnits);
			AddAvailableIfMissing(rule.MaxUnits, Units, availableUnitNames);
			AddAvailableIfMissing(rule.MaxSpells, Spells, CreateNames(availableSpells));
			AddAvailableIfMissing(rule.MaxUltimates, Ultimates, CreateNames(availableUltimates));
		}

		private List<string> CreateNames(List<SpellRule> spells)
		{
			List<string> spellNames = new List<string>(spells.Count);
			foreach (SpellRule spell in spells)
			{
				spellNames.Add(spell.Name);
			}
			return spellNames;
		}

		private List<string> CreateNames(List<UnitRule> trolls)
		{
			List<string> names = new List<string>(trolls.Count);
			foreach (UnitRule troll in trolls)
			{
				names.Add(troll.Name);
			}
			return names;
		}

		/// <summary>
		/// Pads the list with empty strings up to max, then fills each null or empty slot with the
		/// next available name. Each name is removed once used, so no name fills two slots; once
		/// names run out, the remaining slots stay empty. For example, max 3, entities [A] and
		/// available [B, C] give [A, B, C]. A list already longer than max is not trimmed.
		/// </summary>
		private void AddAvailableIfMissing(int max, List<string> entities, List<string> available)
		{
			while (entities.Count < max)
			{
				entities.Add(String.Empty);
			}
			for (int i = 0; i < entities.Count; i++)
			{
				if (String.IsNullOrEmpty(entities[i]))
				{
					if (available.Count > 0)
					{
						entities[i] = available[0];
						available.RemoveAt(0);
					}
					else
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Returns an empty string, not null, when the slot index is past the end of the list or
		/// the type is none of the three.
		/// </summary>
		public string GetEntityName(int slotIndex, UpgradeType entityType)
		{
			string entityName = String.Empty;
			switch (entityType)
			{
				case UpgradeType.Unit:
					if (slotIndex < Units.Count)
					{
						entityName = Units[slotIndex];
					}
					break;
				case UpgradeType.Spell:
					if (slotIndex < Spells.Count)
					{
						entityName = Spells[slotIndex];
					}
					break;
				case UpgradeType.Ultimate:
					if (slotIndex < Ultimates.Count)
					{
						entityName = Ultimates[slotIndex];
					}
					break;
			}
			
			return entityName;
		}

		/// <summary>
		/// A result of -1 means the rule is null, its type has no list here, or its entity is in no
		/// slot.
		/// </summary>
		public int GetRuleIndex(UpgradeRule rule)
		{
			if (rule == null)
			{
				return -1;
			}

			switch (rule.Type)
			{
				case UpgradeType.Unit:
					return GetUnitIndex(rule.UpgradedEntityName);
				case UpgradeType.Spell:
					return GetSpellIndex(rule.UpgradedEntityName);
				case UpgradeType.Ultimate:
					return GetUltimateIndex(rule.UpgradedEntityName);
			}
			return -1;
		}

		public int GetUnitIndex(string entityName)
		{
			return GetIndex(Units, entityName);
		}
		
		public int GetSpellIndex(string entityName)
		{
			return GetIndex(Spells, entityName);
		}

		public int GetUltimateIndex(string entityName)
		{
			return GetIndex(Ultimates, entityName);
		}

		/// <summary>
		/// Returns the index of the first slot whose name matches by ordinal comparison. Null slots
		/// are skipped rather than compared, and a null list gives -1.
		/// </summary>
		private int GetIndex(List<string> selected, string entityName)
		{
			if (selected == null)
			{
				return -1;
			}
			for (int index = 0; index < selected.Count; index++)
			{
				string name = selected[index];
				if (name != null && name.Equals(entityName))
				{
					return index;
				}
			}
			return -1;
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("{");
			if (Units != null)
			{
				builder.Append("Units=[");
				foreach (string unit in Units)
				{
					builder.Append(unit).Append(", ");
				}
				builder.Append("], ");
				builder.Length -= 2;
			}
			if (Spells != null)
			{
				builder.Append("Spells=[");
				foreach (string spell in Spells)
				{
					builder.Append(spell).Append(", ");
				}
				builder.Append("], ");
				builder.Length -= 2;
			}
			if (Ultimates != null)
			{
				builder.Append("Ultimates=[");
				foreach (string ult in Ultimates)
				{
					builder.Append(ult).Append(", ");
				}
				builder.Append("], ");
				builder.Length -= 2;
			}
			builder.Append("}");
			return builder.ToString();
		}
    }
}
