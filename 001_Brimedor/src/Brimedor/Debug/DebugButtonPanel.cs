/*
 * A debug toolbar whose controls are rebuilt to match the current game state. Start waits until
 * GameProgress and Rules report loaded, shows or hides the content from the saved DebugButtons
 * setting, then subscribes to rules changes and to state changes of mainFSM. OnStateChanged sets
 * the Playing, ArmySelection, Village and Campaign flags, and each flag's setter calls
 * UpdateLayout only when its value changes. UpdateLayout always starts with the Debug popup
 * button. It then adds a spawn dropdown and level inputs while playing, a reset button during army
 * selection, and DebugCampaignOverlay's buttons during the campaign.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Brimedor.Army;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Debug
{
	public class DebugButtonPanel : UGUIComponentPanel<DebugButtonPanel>
	{
		[SerializeField] private StateMachine.FSMDesc mainFSM;
		[SerializeField] private StateMachine.FSMState playFSM;
		[SerializeField] private GameObject content;

		[SerializeField] private int debugSpawnY = 2;
		/// <summary>
		/// Dropdown options: index 0 is the "Add Viking" placeholder and the rest are enemy rule
		/// names without their "Viking" prefix; CreateViking maps a selected index back to a rule
		/// through this list.
		/// </summary>
		private List<string> templateNames;
		private bool playing;
		private Dropdown vikingDropdown;
		/// <summary>
		/// Tab handed to DebugPopup.Toggle by the Debug button; OnStateChanged picks it from the
		/// main FSM's current state.
		/// </summary>
		private DebugPopup.TabIndex tabOverride;
		private bool armySelection;
		private bool village;
		private bool campaign;

		public bool Playing
		{
			get { return playing; }
			set
			{
				// Rebuilding only on a real change keeps repeated state notifications from
				// destroying and recreating every control.
				if (value != playing) {
					playing = value;
					UpdateLayout();
				}
			}
		}

		public bool ArmySelection
		{
			get { return armySelection; }
			set
			{
				if (value != armySelection) {
					armySelection = value;
					UpdateLayout();
				}
			}
		}

		public bool Village
		{
			get { return village; }
			set
			{
				if (value != village) {
					village = value;
					UpdateLayout();
				}
			}
		}

		public bool Campaign
		{
			get { return campaign; }
			set
			{
				if (value != campaign) {
					campaign = value;
					UpdateLayout();
				}
			}
		}

		private void OnRulesChanged()
		{
			UpdateLayout();
		}

		[UsedImplicitly]
		public IEnumerator Start()
		{
			while (!GameProgress.IsLoaded) {
				yield return null;
			}
			while (Rules.IsLoaded == false) {
				yield return null;
			}

			if (Singleton<DebugSettings>.Instance.DebugButtons) {
				Show();
			}
			else {
				Hide();
			}
			Rules.AddRulesChangedListener(OnRulesChanged, true);
			StateMachine.FSMService.AddStateChangedListener(OnStateChanged, mainFSM);
		}

		protected override void OnDestroy()
		{
			Rules.DeregisterRulesChangedListener(OnRulesChanged);
			base.OnDestroy();
		}

		private int SortRules(string a, string b)
		{
			var aRules = UnitService.GetRule(a);
			var bRules = UnitService.GetRule(b);
			return UnitService.Sort(aRules, bRules);
		}

		private void UpdateLayout()
		{
			DestroyItems();
			AddButton(string.Empty, "Debug (F1)", () => { Singleton<DebugPopup>.Instance.Toggle(tabOverride); }, true);

			// Show test units
			if (Playing) {
				templateNames =
					Rules.Units.Values
						.Where(rule => rule.Side == TrollsModel.Rules.UnitSide.Enemy)
						.Select(rule => rule.Name)
						.ToList();

				for (var i = 0; i < templateNames.Count; i++) {
					var name = templateNames[i];
					// Drops the first six characters, e.g. "VikingArcher" becomes "Archer"; a rule
					// name shorter than that would make Remove throw.
					templateNames[i] = name.Remove(0, "Viking".Length);
				}
				templateNames.Sort(SortRules);
				// Inserted after sorting so the placeholder stays at index 0.
				templateNames.Insert(0, "Add Viking");
				vikingDropdown = AddDropdown(null, templateNames, CreateViking, templateNames[0]);
				AddInput("Viking lvl", OnVikingLevelChanged, Singleton<DebugSettings>.Instance.OverrideVikingLevel.ToString());
				AddInput("Troll lvl", OnTrollLevelChanged, Singleton<DebugSettings>.Instance.OverrideTrollLevel.ToString());
			}

			if (ArmySelection) {
				AddButton(null, "Reset Selection", ClearArmySelection);
			}

			if (Campaign) {
				Singleton<DebugCampaignOverlay>.Instance.AddButtons(this);
			}
		}

		public void AddButton(string key, UnityEngine.Events.UnityAction select)
		{
			AddButton(null, key, select, true);
		}

		private void OnVikingLevelChanged(string vikingLevel)
		{
			// Text that isn't a whole number is ignored and the override keeps its previous value.
			try {
				var level = int.Parse(vikingLevel);
				Singleton<DebugSettings>.Instance.OverrideVikingLevel = level;
			}
			catch (System.Exception e) { }
		}

		private void OnTrollLevelChanged(string trollLevel)
		{
			try {
				var level = int.Parse(trollLevel);
				Singleton<DebugSettings>.Instance.OverrideTrollLevel = level;
			}
			catch (System.Exception e) { }
		}

		private void ClearArmySelection()
		{
			ArmyService.DebugReset();
		}

		private void CreateViking(int index)
		{
			// Index 0 is the placeholder and spawns nothing.
			if (index != 0) {
				// Restores the prefix stripped in UpdateLayout, e.g. "Archer" becomes
				// "VikingArcher".
				var name = "Viking" + templateNames[index];
				var rule = Rules.Units.TryGetValue(name);
				if (rule == null) {
					Log.ErrorNullRef("Debug", name, this);
					return;
				}
				// The row is a random float between the game field's yMin and yMax floored to an
				// int, e.g. 0 and 5 give a row from 0 to 5; the level comes from the Viking
				// override.
				PausableSingleton<Stage>.Instance.AddViking(rule, Mathf.FloorToInt(Random.Range(PausableSingleton<Stage>.Instance.GameField.yMin, PausableSingleton<Stage>.Instance.GameField.yMax)), Singleton<DebugSettings>.Instance.OverrideVikingLevel);
				// Returning to the placeholder lets the same unit be chosen again as a new
				// selection.
				vikingDropdown.value = 0;
			}
		}

		private void OnStateChanged(StateMachine.FSMDesc fsm, StateMachine.StateDesc toState)
		{
			// Playing tracks playFSM even when it isn't the main FSM; everything after this
			// applies only to mainFSM.
			if (fsm == playFSM.FSM) {
				Playing = playFSM.Is(fsm, toState);
			}
			if (fsm != mainFSM) {
				return;
			}
			if (toState.Name == "Village") {
				tabOverride = DebugPopup.TabIndex.Village;
			}
			else if (toState == playFSM.State) {
				tabOverride = DebugPopup.TabIndex.Game;
			}
			else {
				tabOverride = DebugPopup.TabIndex.NoChange;
			}
			// State names are compared as strings, so at most one of these three flags is true.
			ArmySelection = toState.Name == "ArmySelection";
			Village = toState.Name == "Village";
			Campaign = toState.Name == "Campaign";
		}

		private void Show()
		{
			content.SetActive(true);
		}

		private void Hide()
		{
			content.SetActive(false);
		}

		public void Toggle()
		{
			// The choice is stored in DebugSettings, which Start reads to restore the same
			// visibility.
			if (content.activeSelf) {
				Singleton<DebugSettings>.Instance.DebugButtons = false;
				Hide();
			}
			else {
				Singleton<DebugSettings>.Instance.DebugButtons = true;
				Show();
			}
		}
	}
}
