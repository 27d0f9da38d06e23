/*
 * Shows three generated league stages for the player to pick from, and lets them reroll the stages
 * for gold. While the dialog is open it listens to League.GroupUpdated and redraws through
 * UpdateLayout, UpdateStages and UpdateVikings. Each LeagueStage generates a level from its stage
 * data and fills its unit slots. The generated levels are kept so that a stage button can pass its
 * level and its index, 0, 1 or 2, to League.Play. Closing the dialog unsubscribes and destroys the
 * slots.
 */
using System.Collections.Generic;
using Brimedor.Army;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.UI;
using Polyglot;
using System;


namespace Brimedor
{
	public class LeagueSelection : StateDialogSingleton<LeagueSelection>
	{
		[SerializeField]
		LocalizedText title = null;

		[SerializeField]
		LeagueStage easier = null;

		[SerializeField]
		LeagueStage normal = null;

		[SerializeField]
		LeagueStage harder = null;

		[SerializeField]
		ButtonContent rerollButton = null;

		[SerializeField]
		CurrencyContent cost = null;

		/// <summary>
		/// Set by UpdateVikings and read by the button lambdas when clicked, so a click plays the
		/// most recently generated level, or null before any stages have loaded.
		/// </summary>
		GeneratedLevel generatedEasy;
		GeneratedLevel generatedNormal;
		GeneratedLevel generatedHard;

		protected override void Initialize()
		{
			base.Initialize();

			title.Key = "LEAGUE_SELECTION_TITLE";

			rerollButton.SetListener(OnReroll);
			// The lambdas read the fields at click time rather than capturing their values here,
			// and the indices 0, 1 and 2 match the order of the stages array.
			easier.SetListener(() => OnPlay(generatedEasy, 0));
			normal.SetListener(() => OnPlay(generatedNormal, 1));
			harder.SetListener(() => OnPlay(generatedHard, 2));
		}

		void OnGroupUpdated()
		{
			UpdateLayout();	
		}

		protected override void Open()
		{
			base.Open();

			// Removing before adding keeps reopening from attaching the handler twice. Removing a
			// handler that is not attached does nothing.
			League.GroupUpdated -= OnGroupUpdated;
			League.GroupUpdated += OnGroupUpdated;
			UpdateLayout();
		}

		protected override void Close()
		{
			League.GroupUpdated -= OnGroupUpdated;

			DestroyLayout();

			base.Close();
		}

		void DestroyLayout()
		{
			easier.DestroyVikings();
			normal.DestroyVikings();
			harder.DestroyVikings();
		}

		void UpdateLayout()
		{
			cost.UpdateLayout(Currency.Gold, Singleton<League>.Instance.RerollGoldCost, false);
			// This re-enables the button that OnReroll disables, so it stays off until the next
			// group update redraws the layout. It is re-enabled even when the account or group
			// below is missing.
			rerollButton.Interactable = true;

			var account = Singleton<LoginServer>.Instance.Account;
			if (account == null)
			{
				return;
			}
			var league = account.LeagueGroup;

			if (league == null)
			{
				return;
			}

			UpdateStages(league);
		}

		void UpdateStages(DbPlayerLeagueGroup playerLeagueGroup)
		{
			var stages = playerLeagueGroup.Stages;

			if (stages == null)
			{
				Log.ErrorNullRef("League", "stages", this);
				return;
			}

			// Needs at least three stages. Index 0 is the easier stage, 1 normal and 2 harder, and
			// any further entries are ignored.
			UpdateVikings(stages[0], stages[1], stages[2]);
		}

		void OnPlay(GeneratedLevel level, int gameIndex)
		{
			Singleton<League>.Instance.Play(level, gameIndex);
		}

		void OnPurchaseTicket()
		{
			Singleton<League>.Instance.PurchaseTicket();
		}

		void OnReroll()
		{
			rerollButton.Interactable = false;
			Singleton<League>.Instance.RerollStages();
		}

		void UpdateVikings(DbLeagueStage easierStage, DbLeagueStage normalStage, DbLeagueStage harderStage)
		{
			generatedEasy = easier.UpdateVikings(easierStage);
			generatedNormal = normal.UpdateVikings(normalStage);
			generatedHard = harder.UpdateVikings(harderStage);
		}
	}

	[Serializable]
	public class LeagueStage
	{
		[SerializeField]
		UnitPositionLayout layout = null;

		[SerializeField]
		ButtonContent button = null;

		[SerializeField]
		IntLabel powerLevel = null;

		[SerializeField]
		IntLabel points = null;

		public void SetListener(UnityEngine.Events.UnityAction action)
		{
			button.SetListener(action);
		}

		/// <summary>
		/// Reused across updates and filled by CreateUnitSlots, with room for five units before it
		/// grows.
		/// </summary>
		List<SelectionUnitSlot> slots = new List<SelectionUnitSlot>(5);

		public void DestroyVikings()
		{
			layout.DestroySlots(slots);
		}

		public GeneratedLevel UpdateVikings(DbLeagueStage dbStage)
		{
			powerLevel.Value = dbStage.PowerLevel;
			points.Value = dbStage.LeaguePoints;

			// The old slots are cleared before the new ones are created, so rerolls or group
			// updates don't stack units.
			layout.DestroySlots(slots);
			var rule = new LevelRule()
			{
				Name = "LeagueStage",
				PowerLevel = dbStage.PowerLevel,
				Templates = new List<string>()
				{
					"Forest",
					"League"
				},
				Type = LevelType.League
			};
			// The level comes from the rule's power level and templates together with the stage's
			// own seed.
			var level = Singleton<Templates>.Instance.GenerateLevel(rule, dbStage.Seed);

			layout.CreateUnitSlots(level.Spawns, slots);
			return level;
		}
	}
}
