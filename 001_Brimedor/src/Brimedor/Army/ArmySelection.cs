/*
 * Shows the player's army beside the level's enemies before a fight and lets the player swap
 * units, spells and ultimates. Open subscribes to ArmyService.ArmySelectionChanged and rebuilds
 * the whole layout. Clicking a slot stores it as lastClickedRuleContainer and loads the entity
 * upgrade scene, whose choice comes back through SelectUpgradeRule into ArmyService.Select.
 * ArmyService then raises the change event for each affected slot, and OnArmySelectionChanged
 * refreshes only that slot. FadeToBlackAndPlay returns the pooled units, pops this state and loads
 * the game scene.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Brimedor.Tutorial;
using Polyglot;
using TrollsModel;
using TrollsModel.Rules;
using TrollsModel.TutorialRules;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

#endregion

namespace Brimedor.Army
{
    /// <summary>
    ///     This class is responsible for creating all slots and showing the player's army before/after moving to a level scene.
    ///     Attached to the ArmySelection gameobject on the ArmySelection scene.
    /// </summary>
    public class ArmySelection : StateDialogSingleton<ArmySelection>
    {
        #region variables

        [SerializeField] private Camera armyCamera;
        [SerializeField] private FightButton fightButton;
        [SerializeField] private Image background;

        [SerializeField] private UnitPositionLayout trollSlotPositionsLayout;
        [SerializeField] private UnitPositionLayout vikingSlotPositionsLayout;

        [SerializeField] private GameObject spellSlotPrefab;
        [SerializeField] private Transform spellSlotContent;
        [SerializeField] private GameObject ultimateSlotPrefab;
        [SerializeField] private Transform ultimateSlotContent;
        [SerializeField] private GameObject timeToPlayContent;

        [SerializeField] private LocalizedText timeToPlay;

        [SerializeField] private ResourceContent cost;
        [SerializeField] private LocalizedText levelTitleText;

        /// <summary>
        /// The slot whose Index SelectUpgradeRule writes to; replaced on every slot click.
        /// </summary>
        private IUpgradeRuleContainer lastClickedRuleContainer;
        /// <summary>
        /// Pooled slot lists, emptied and refilled on every UpdateLayout; a slot's list position
        /// equals its slot index.
        /// </summary>
        private readonly List<SelectionUnitSlot> trollSlots = new List<SelectionUnitSlot>(5);
        private readonly List<GameObject> spellSlots = new List<GameObject>(2);
        private readonly List<GameObject> ultimateSlots = new List<GameObject>(1);
        private readonly List<SelectionUnitSlot> vikingSlots = new List<SelectionUnitSlot>(5);

        #endregion

        #region properties

        public Camera ArmyCamera
        {
            get { return armyCamera; }
            set { armyCamera = value; }
        }

        public FightButton FightButton
        {
            get { return fightButton; }
            set { fightButton = value; }
        }

        public Image Background
        {
            get { return background; }
            set { background = value; }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Waits frame by frame until saved progress is loaded and then until the rules are loaded.
        /// </summary>
        [UsedImplicitly]
        public override IEnumerator Start()
        {
            while (!GameProgress.IsLoaded)
            {
                yield return null;
            }

            while (!Rules.IsLoaded)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Upgrade types other than Unit, Spell and Ultimate are ignored.
        /// </summary>
        private void OnArmySelectionChanged(UpgradeType upgradeType, int slotIndex)
        {
            switch (upgradeType)
            {
                case UpgradeType.Unit:
                    UpdateUnitSlot(slotIndex);
                    break;

                case UpgradeType.Spell:
                    UpdateSpellSlot(spellSlots, upgradeType, slotIndex);
                    break;

                case UpgradeType.Ultimate:
                    UpdateSpellSlot(ultimateSlots, upgradeType, slotIndex);
                    break;
            }
        }

        private void UpdateSpellSlot(List<GameObject> slots, UpgradeType type, int index)
        {
            // An index past the created slots, a missing object or an object without a SlotButton
            // is skipped silently; otherwise the rule is looked up again and the button is
            // re-initialized.
            if (index >= slots.Count)
            {
                return;
            }

            GameObject spellSlotObject = slots[index];
            if (spellSlotObject == null)
            {
                return;
            }

            SlotButton slotButton = spellSlotObject.GetComponent<SlotButton>();
            if (slotButton == null)
            {
                return;
            }

            slotButton.Rule = ArmyService.FindRule(type, index);
            slotButton.Initialize();
        }

        private void UpdateUnitSlot(int index)
        {
            if (trollSlots.Count <= index)
            {
                return;
            }

            SelectionUnitSlot trollSlot = trollSlots[index];
            if (trollSlot == null)
            {
                Log.ErrorNullRef("ArmySelection", "trollSlot", this);
                return;
            }

            // Assigning Rule makes the slot put its current unit model back in the pool and spawn
            // the model for the new rule.
            trollSlot.Rule = ArmyService.FindRule(UpgradeType.Unit, index);
        }

        protected override void Open()
        {
            if (FadeToBlack.HasInstance())
            {
                FadeToBlack.Instance.ShowGame();
            }

            // Removing the handler before adding it keeps exactly one subscription, even when Open
            // runs several times without Close.
            ArmyService.ArmySelectionChanged -= OnArmySelectionChanged;
            ArmyService.ArmySelectionChanged += OnArmySelectionChanged;

            // Every open rebuilds the title, timer, slots and cost from the current Stage before
            // base.Open runs.
            UpdateLayout();

            base.Open();
        }

        protected override void Close()
        {
            // Unsubscribing here stops slot refreshes while the dialog is closed.
            ArmyService.ArmySelectionChanged -= OnArmySelectionChanged;

            base.Close();
        }

        #endregion

        #region public methods

        public void ShowTutorialAtFightButton(TutorialActionRule action, string key)
        {
            if (FightButton.TutorialElement == null)
            {
                Log.ErrorNullRef("ArmySelection", "FightButton.TutorialElement", this);
                return;
            }
            // The localization key is passed only when the action asks for text; otherwise null is
            // passed.
            TutorialController.ShowTutorial(FightButton.TutorialElement, null, action.Force, action.Arrow, action.Focus, action.Tap,
                action.Text ? key : null);
        }

        public override void DoAction(TutorialRule tutorial, TutorialActionRule action)
        {
            base.DoAction(tutorial, action);

            if (action == null)
            {
                return;
            }

            switch (action.Id)
            {
                case ActionId.Back:
                    ShowTutorialAtBackButton(action, tutorial.TextLocalizationKey);
                    break;

                case ActionId.Close:
                    ShowTutorialAtCloseButton(action, tutorial.TextLocalizationKey);
                    break;

                // These two actions need nothing from this dialog and are accepted without
                // logging.
                case ActionId.OpenShop:
                case ActionId.ShowTutorialAtBuyBundleButton:
                    break;

                case ActionId.Start:
                    ShowTutorialAtFightButton(action, tutorial.TextLocalizationKey);
                    break;

                // Any other action id logs NotYetImplemented instead of throwing.
                default:
                    Log.Error("Tutorial", ErrorCode.NotYetImplemented, "action: " + action.Id + " not yet implemented");
                    break;
            }
        }

        public void UpdateLayout()
        {
            // Requires Stage.Instance to exist. The title and current stage are updated before the
            // background, timer, slots and cost.
            LevelRule level = Stage.Instance.LevelRule;

            Levels.UpdateLevelTitle(level, levelTitleText);
            GameProgress.UpdateCurrentStage(level);

            UpdateBackground();
            UpdateTimeToPlay();
            UpdateSlots();
            UpdateCost();
        }

        private void UpdateTimeToPlay()
        {
            // The timer is hidden when current supply already covers the stage's supply cost.
            int currentSupply = Currencies.Get(Currency.Supply);
            if (currentSupply >= LoginServer.Stage.SupplyCost)
            {
                timeToPlayContent.SetActive(false);
                return;
            }

            // Asks Harvest how long producing the shortfall takes; for example, a cost of 5 with 3
            // held asks for 2 supply. A time of zero or less hides the timer and starts no
            // countdown.
            float timeToPlayRemaining = Harvest.Instance.TimeToAmount(LoginServer.Stage.SupplyCost - currentSupply, Currency.Supply);
            bool timerActive = timeToPlayRemaining > 0f;
            timeToPlayContent.SetActive(timerActive);

            if (timerActive)
            {
                // The countdown receives whole seconds, rounded down.
                StartCoroutine(CountDownFrom(Mathf.FloorToInt(timeToPlayRemaining)));
            }
        }

        private IEnumerator CountDownFrom(int secondsToPlay)
        {
            while (secondsToPlay > 0)
            {
                // The label shows time rounded up to whole minutes: 125 seconds gives 3 minutes,
                // displayed as 180 seconds, and 1 second still shows 60.
                var minutes = Mathf.CeilToInt(secondsToPlay / 60.0f);
                timeToPlay.UpdateLayout("TIME_TO_PLAY", Harvest.FormatedProgressString(minutes * 60));
                yield return new WaitForSecondsRealTime(1.0f);
                secondsToPlay--;

                // The loop ends when the seconds reach zero or once the dialog content is no
                // longer active.
                if (!Content.activeInHierarchy)
                {
                    break;
                }
            }
        }

        private void UpdateBackground()
        {
            Background.sprite = Levels.LoadBackground(Stage.Instance.GeneratedLevel, "ArmySelection");
        }

        private void UpdateCost()
        {
            GeneratedLevel generatedLevel = Stage.Instance.GeneratedLevel;
            if (generatedLevel == null)
            {
                return;
            }

            // Campaign levels cost the stage's supply; every other level type costs one ticket.
            // Without a generated level the cost display keeps its previous value.
            if (generatedLevel.Type == LevelType.Campaign)
            {
                cost.Update(Currency.Supply, LoginServer.Stage.SupplyCost, true);
            }
            else
            {
                cost.Update(Currency.Tickets, 1, true);
            }
        }

        private void UpdateSlots()
        {
            // Destroy runs first because the create methods append to the same lists and rely on
            // them starting empty.
            DestroyAllSlots();
            CreateAllSlots();
        }

        private void DestroyAllSlots()
        {
            // Each list's objects go back to the pool under their prefab, and the list is emptied.
            PoolService.PutAndClear(spellSlotPrefab, spellSlots);
            PoolService.PutAndClear(ultimateSlotPrefab, ultimateSlots);
            trollSlotPositionsLayout.DestroySlots(trollSlots);
            vikingSlotPositionsLayout.DestroySlots(vikingSlots);
        }

        private void CreateAllSlots()
        {
            // Without a Stage or generated level only a warning is logged, and because the old
            // slots are already gone the dialog shows no slots.
            if (!Stage.HasInstance())
            {
                Log.WarnNullRef("ArmySelection", "Stage");
                return;
            }

            if (Stage.Instance.GeneratedLevel == null)
            {
                Log.WarnNullRef("ArmySelection", "GeneratedLevel");
                return;
            }

            CreateTrolls();

            CreateSlots(ultimateSlotPrefab, ultimateSlotContent, UpgradeType.Ultimate, ultimateSlots);
            CreateSlots(spellSlotPrefab, spellSlotContent, UpgradeType.Spell, spellSlots);

            CreateVikings();
        }

        private void CreateTrolls()
        {
            int maxArmySize = ArmyService.GetMaxArmySize(UpgradeType.Unit);
            // The slot count is the smaller of the layout's marker count and the army's unit
            // limit: 5 markers with a limit of 3 give 3 slots.
            int max = Mathf.Min(trollSlotPositionsLayout.UnitPositions.Count, maxArmySize);
            trollSlotPositionsLayout.CreateUnitSlots(Facing.Right, max, trollSlots);

            for (var index = 0; index < trollSlots.Count; index++)
            {
                SelectionUnitSlot slot = trollSlots[index];
                // ClickEvent is set before Rule because assigning Rule refreshes the unit, and the
                // empty marker shows only on clickable slots. A null rule leaves an empty,
                // clickable slot.
                slot.ClickEvent = OnSlotClick;
                slot.Rule = ArmyService.FindRule(UpgradeType.Unit, index);
            }
        }

        private void CreateVikings()
        {
            List<SpawnTime> spawns = Stage.Instance.GeneratedLevel.Spawns;
            // Enemy slots come from the level's spawn list, not from the army.
            vikingSlotPositionsLayout.CreateUnitSlots(spawns, vikingSlots);
        }

        private void CreateSlots(GameObject prefab, Transform content, UpgradeType type, List<GameObject> list)
        {
            int max = ArmyService.GetMaxArmySize(type);
            // Spell slots are also capped by the number of selectable spells: a limit of 2 with 1
            // selectable spell gives one slot.
            if (type == UpgradeType.Spell)
            {
                max = Mathf.Min(SpellService.Instance.Selectable.Count(), max);
            }

            for (var index = 0; index < max; index++)
            {
                GameObject go = PoolService.Get(prefab, content);
                SlotButton button = go.GetComponent<SlotButton>();
                // This Index is the slot position that SelectUpgradeRule later writes to after a
                // click.
                button.Index = index;
                button.ClickEvent = OnSlotClick;
                button.Rule = ArmyService.FindRule(type, index);
                button.ArmySelection = true;
                button.gameObject.SetLayerRecursively(5);
                button.Initialize();
                list.Add(go);
            }
        }

        private void OnSlotClick(SelectionUnitSlot slotButton)
        {
            lastClickedRuleContainer = slotButton;
            // Unit slots always open the upgrade view at the army-selection unit location with
            // UpgradeType.Unit.
            SceneService.LoadEntityUpgrade(true, this, ArmyCamera, LocationType.ArmySelectUnit, UpgradeType.Unit, false, slotButton.Rule);
        }

        private void OnSlotClick(SlotButton slotButton)
        {
            lastClickedRuleContainer = slotButton;

            // Spell and ultimate buttons derive the location from their own upgrade type.
            LocationType location = PlayerEntityService.Location(slotButton.UpgradeType);
            SceneService.LoadEntityUpgrade(true, this, ArmyCamera, location, slotButton.UpgradeType, false, slotButton.Rule);
        }

        public void SelectUpgradeRule(UpgradeRule rule)
        {
            // Must follow a slot click, because it writes into the slot recorded last;
            // lastClickedRuleContainer is null before any click.
            ArmyService.Instance.Select(lastClickedRuleContainer.Index, rule, rule.Type);
        }

        public IEnumerator FadeToBlackAndPlay(Action pre = null)
        {
            // The screen fades out before any unit disappears.
            yield return FadeToBlack.Instance.HideGame();

            // Unit models go back to the pool before this state is popped and the game scene
            // loads.
            foreach (SelectionUnitSlot slot in trollSlots)
            {
                slot.PutUnit();
            }

            foreach (SelectionUnitSlot slot in vikingSlots)
            {
                slot.PutUnit();
            }

            FSMStack.Pop();

            // Unused assets are unloaded and a garbage collection is forced between leaving this
            // dialog and loading the game.
            yield return Resources.UnloadUnusedAssets();
            GC.Collect();

            // The pre callback and Stage.Instance.Play are handed to the scene loader.
            yield return SceneService.LoadGame(this, pre, Stage.Instance.Play);
        }

        #endregion
    }
}
