/*
 * Routes field, background and card-panel input into the grid state machine and acts on the
 * result: selecting trolls and firing their abilities, casting spells, placing trolls from cards
 * and selling them through Stage, with Drag showing what is being dragged. The gridFSM states
 * normal, trollPressed, targetAbility, targetSpell, placeTroll and sellTroll decide what each
 * press, drag and release means. Start subscribes to FieldInput and the FSM; each level start
 * subscribes to the three slot panels, and level end clears the selection and unsubscribes them.
 * OnStateChanged clears selections when the machine leaves a state, so handlers that change state
 * rely on that cleanup.
 */
using UnityEngine;
using Brimedor;
using Brimedor.StateMachine;
using TrollsModel;
using TrollsModel.Rules;

public class MainGuiConnect : PausableSingleton<MainGuiConnect>
{
    /// <summary>
    /// Set when a field press has already selected a troll whose ability targets something other
    /// than itself, so the matching release is swallowed once; a new press, a drag or that release
    /// clears it.
    /// </summary>
    private bool ignoreRelease;
    private bool isDown;
    /// <summary>
    /// Set by background or card presses and cleared on the corresponding releases.
    /// </summary>
    private bool isBackgroundDown;

    [SerializeField]
    private EntitySlotPanel trollSlotPanel;

    [SerializeField]
    private EntitySlotPanel spellSlotPanel;

    [SerializeField]
    private EntitySlotPanel ultimateSlotPanel;

    /// <summary>
    /// Only assigned through SelectTroll, which accepts only trolls whose active ability is ready.
    /// </summary>
    private Troll selectedTroll;

    [Audio(null)]
    [SerializeField]
    private string placementAudioItemName;

    [Audio(null)]
    [SerializeField]
    private string failAudioItemName;

    [SerializeField]
    private FSMDesc gridFSM;

    [SerializeField]
    private FSMState playFSM;

    [SerializeField]
    private StateDesc offState;

    [SerializeField]
    private StateDesc targetAbility;

    [SerializeField]
    private StateDesc placeTroll;

    [SerializeField]
    private StateDesc targetSpell;

    [SerializeField]
    private StateDesc sellTroll;

    [SerializeField]
    private StateDesc trollPressed;

    [SerializeField]
    private StateDesc normal;


    /// <summary>
    /// Static hook invoked from FireAbility after a selected troll's ability fired inside the
    /// tutorial interaction area.
    /// </summary>
    public static System.Action<Troll, Vector2> TrollActiveAbilityFired;

    /// <summary>
    /// Gets a value indicating whether the next release should be ignored.
    /// </summary>
    /// <value><c>true</c> if ignore release; otherwise, <c>false</c>.</value>
    public bool IgnoreRelease
    {
        get { return ignoreRelease; }
        private set { ignoreRelease = value; }
    }

    /// <summary>
    /// Gets a value indicating whether the field is down.
    /// </summary>
    /// <value><c>true</c> if field is down; otherwise, <c>false</c>.</value>
    public bool IsDown
    {
        get { return isDown; }
        private set { isDown = value; }
    }

    /// <summary>
    /// Gets a value indicating whether the background is down.
    /// </summary>
    public bool IsBackgroundDown
    {
        get { return isBackgroundDown; }
        private set { isBackgroundDown = value; }
    }

    /// <summary>
    /// Card rule picked on the troll panel; placeTroll handling uses it for placement and dragging.
    /// </summary>
    TrollsModel.Rules.UpgradeRule SelectedTrollRule
    {
        get
        {
            return trollSlotPanel.SelectedEntityRule;
        }
    }


    public void Start()
    {
        FieldInput.GridHover += OnGridHover;
        FieldInput.FieldPressed += OnFieldPressed;
        FieldInput.FieldReleased += OnFieldReleased;
        FieldInput.GridDragged += OnGridDragged;
        FieldInput.BackgroundPressed += OnBackgroundPressed;
        FieldInput.BackgroundReleased += OnBackgroundReleased;

        // The state listener is bound to gridFSM, and OnStateChanged also ignores other machines.
        FSMService.AddStateChangedListener(OnStateChanged, gridFSM);
        FSMService.AddFlagChangedListener(OnFlagChanged);
        Stage.LevelStartedEvent += StageOnLevelStartedEvent;
        Stage.LevelEndedEvent -= StageOnLevelEndedEvent; // Removes itself if already exists.
        Stage.LevelEndedEvent += StageOnLevelEndedEvent;
    }


    void StageOnLevelStartedEvent(LevelRule levelRule)
    {
        // Clicks on the troll panel also go to OnSpellSlotClicked, which picks placeTroll or
        // targetSpell from the rule's type.
        trollSlotPanel.EntityClicked += OnSpellSlotClicked;
        trollSlotPanel.EntityPressed += OnCardPressed;
        trollSlotPanel.EntityReleased += OnTrollCardReleased;

        spellSlotPanel.EntityClicked += OnSpellSlotClicked;
        spellSlotPanel.EntityPressed += OnCardPressed;
        spellSlotPanel.EntityReleased += OnSpellCardReleased;


        // The ultimate panel reacts to press rather than click and casts immediately.
        ultimateSlotPanel.EntityPressed += OnUltimateSlotClicked;
    }

    void StageOnLevelEndedEvent(LevelRule levelDesc, LevelEndType levelEndType)
    {
        // The selection is cleared and the FSM returned to Normal before the panel handlers are
        // removed.
        ClearSelection();
        RemoveSlotPanel(trollSlotPanel);
        RemoveSlotPanel(spellSlotPanel);
        RemoveSlotPanel(ultimateSlotPanel);
    }

    public void AddSlotPanel(UpgradeType entityType)
    {
        switch (entityType)
        {
            case UpgradeType.Unit:
                break;
            case UpgradeType.Spell:
                break;
            case UpgradeType.Ultimate:
                break;
        }
    }


    /// <summary>
    /// Removes every handler this class may attach to any panel, so one method serves all three
    /// panels; removing a handler that was never added leaves the event unchanged.
    /// </summary>
    void RemoveSlotPanel(EntitySlotPanel entitySlotPanel)
    {
        entitySlotPanel.EntityClicked -= OnSpellSlotClicked;
        entitySlotPanel.EntityPressed -= OnCardPressed;
        entitySlotPanel.EntityReleased -= OnTrollCardReleased;
        entitySlotPanel.EntityReleased -= OnSpellCardReleased;
        entitySlotPanel.EntityPressed -= OnUltimateSlotClicked;
    }

    void OnGridHover(Vector2 grid)
    {
        // Hover is handled like a drag, so hovering can also cancel or advance the targeting
        // states.
        OnGridDragged(grid);
    }

    #region Special abilities


    bool IsTrollSelectable(Troll troll)
    {
        if (troll == null)
        {
            Log.ErrorNullRef("Input", "troll", this);
            return false;
        }
        // Assumes the troll carries a TrollAI; the result is whether its active ability is ready.
        var trollAI = troll.GetComponent<TrollAI>();
        return trollAI.IsActiveAbilityReady;
    }

    void FireAbility(Vector2 world)
    {
        if (SelectedTroll != null)
        {
            // The ability fires only inside the tutorial interaction area, but the troll is
            // deselected and the machine returns to normal either way.
            if (Singleton<TutorialPanel>.Instance.InInteractionArea(world))
            {
                SelectedTroll.AI.OnAbility(world);
                if (TrollActiveAbilityFired != null)
                    TrollActiveAbilityFired(SelectedTroll, world);
            }
            SelectTroll(null, true);
        }

        FSMService.Go(gridFSM, normal);
    }

    #endregion

    #region Spells
    void FireSpell(Vector2 position)
    {
        var rule = SelectedSpellRule;
        if (rule != null)
        {
            // Free is read before the state change because, once the state listener sees the
            // machine leave targetSpell, it clears spellSlotPanel.SelectedButton.
            var free = spellSlotPanel.SelectedButton.Free;
            FSMService.Go(gridFSM, "Normal");

            PausableSingleton<Stage>.Instance.UseSpell(position, rule, free);
        }
        spellSlotPanel.SelectedButton = null;
    }

    UpgradeRule SelectedSpellRule
    {
        get
        {
            return spellSlotPanel.SelectedEntityRule;
        }
    }

    #endregion

    public Troll SelectedTroll
    {
        get { return selectedTroll; }
        private set { selectedTroll = value; }
    }

    void OnFieldPressed(Vector2 world)
    {
        // Presses are dropped entirely while all pausable coroutines are paused.
        if (PausableCoroutineBehaviour.PauseAll)
            return;

        IgnoreRelease = false;

        // IsDown is tracked only in the normal state or while playFSM is current.
        if (gridFSM.CurrentState == normal || playFSM.IsCurrentState)
            IsDown = true;

        // In placeTroll or targetSpell a press on the field restarts the drag of the selected
        // card.
        if (gridFSM.CurrentState == placeTroll && SelectedTrollRule != null)
        {
            Singleton<Drag>.Instance.DragEntity(SelectedTrollRule);
        }

        if (gridFSM.CurrentStateName == "TargetSpell" && SelectedSpellRule != null)
        {
            Singleton<Drag>.Instance.DragSpell(SelectedSpellRule);
        }
            

        // The world position is turned into a grid cell and matched against troll slots.
        var matcher = Vector2Helper.ToGrid(world)
            .CreateGridMatcher(UnitSide.Trolls, (TargetingSelectionType)MatchBy.Slot);

        // A missing Registry is treated as no troll at the cell.
        var troll = PausableSingleton<Stage>.Instance.Registry != null ? PausableSingleton<Stage>.Instance.Registry.FindTroll(matcher) : null;

        if (troll == null)
            return;

        // In the normal state a ready troll is selected on press and the machine goes straight to
        // TargetAbility with the ability drag shown.
        if (gridFSM.CurrentState == normal && IsTrollSelectable(troll))
        {
            SelectTroll(troll);

            if (SelectedTrollIsDraggable)
                IgnoreRelease = true;

            if (SelectedTroll != null)
            {
                FSMService.Go(gridFSM, "TargetAbility");
                Singleton<Drag>.Instance.DragSpecialAbility(SelectedTroll.AI.ActiveAbility);
            }
        }
    }

    /// <summary>
    /// Raised by the stage board.
    /// </summary>
    /// <param name="world">World.</param>
    public void OnFieldReleased(Vector2 world)
    {
        // IsDown is cleared before the ignore check so a swallowed release still ends the press.
        IsDown = false;

        if (IgnoreRelease)
        {
            IgnoreRelease = false;
            return;
        }

        // The state is captured before StopDrag so the branches below act on the state the release
        // happened in.
        var state = gridFSM.CurrentState;

        Singleton<Drag>.Instance.StopDrag();

        var gridMatcher = Vector2Helper.ToGrid(world).CreateGridMatcher(UnitSide.Trolls, (TargetingSelectionType)MatchBy.Slot);

        var trollAtThisGrid = PausableSingleton<Stage>.Instance.Registry.FindTroll(gridMatcher);

        // True when both are null as well as when the cell holds the selected troll.
        var overSelectedTroll = trollAtThisGrid == SelectedTroll;


        if (state == trollPressed)
        {
            var step = "TrollPressed";
            if (SelectedTroll == null && trollAtThisGrid == null)
            {
                Log.ErrorNullRef("Input", step + " Both troll at this grid (" + Vector2Helper.ToGrid(world) + ") and selected troll is null", this);
                SelectTroll(null, true);
                FSMService.Go(gridFSM, normal);
                return;
            }

            // Releasing on the pressed troll starts targeting if its ability is ready; releasing
            // elsewhere fires at the release point.
            if (overSelectedTroll)
            {
                if (SelectedTroll != null)
                {
                    if (IsTrollSelectable(SelectedTroll))
                    {
                        FSMService.Go(gridFSM, "TargetAbility");
                        Singleton<Drag>.Instance.DragSpecialAbility(SelectedTroll.GetComponent<TrollAI>().ActiveAbility);
                    }
                }
            }
            else
            {
                FireAbility(world);
            }
        }
        else if (state == targetAbility)
        {
            // With a targeted ability, releasing on the troll cancels and releasing elsewhere
            // fires; with a self ability, releasing on the troll fires and releasing elsewhere
            // cancels.
            if (overSelectedTroll == SelectedTrollIsDraggable)
            {
                SelectTroll(null, true);
                FSMService.Go(gridFSM, normal);
            }
            else
            {
                FireAbility(world);
            }
        }
        else if (state == targetSpell)
        {
            FireSpell(world);
        }
        else if (state == normal)
        {
            // SelectTroll may refuse the troll, leaving SelectedTroll null, or keep an already
            // selected troll unchanged.
            SelectTroll(trollAtThisGrid);

            if (SelectedTroll != null)
            {
                if (SelectedTrollIsDraggable)
                {
                    FSMService.Go(gridFSM, targetAbility);
                    Singleton<Drag>.Instance.DragSpecialAbility(SelectedTroll.GetComponent<TrollAI>().ActiveAbility);
                }
                else
                {
                    FireAbility(world);
                }
            }
        }
        else if (state == placeTroll)
        {
            if (SelectedTrollRule != null)
            {
                // The release cell is the placement target; AddTroll clears the selection whatever
                // the outcome.
                AddTroll(SelectedTrollRule, Vector2Helper.ToGrid(world));
            }
            else
            {
                // Selected Troll Rule == null

                Log.ErrorNullRef("Input",
                                 "SelectedTrollCardDesc: button: "
                                 + (trollSlotPanel.SelectedButton != null ? trollSlotPanel.SelectedButton.ToString() : "null")
                                 + ", rule: "
                                 + (trollSlotPanel.SelectedEntityRule != null ? trollSlotPanel.SelectedEntityRule.ToString() : "null"), this);
            }
        }
        else if (state == sellTroll)
        {
            if (trollAtThisGrid != null)
            {
                // Releasing on an unsellable troll returns while still in sellTroll, so another
                // cell can be chosen.
                if (trollAtThisGrid.Unsellable)
                    return;

                PausableSingleton<Stage>.Instance.SellTroll(trollAtThisGrid);
            }
            // An empty cell or a completed sale both end selling mode.
            FSMService.Go(gridFSM, normal);
        }
    }

    /// <summary>
    /// True only when a selected troll has an AI, an active ability, an ability rule and a
    /// targeting rule whose mode is not Self; any missing link gives false.
    /// </summary>
    bool SelectedTrollIsDraggable
    {
        get
        {
            var troll = SelectedTroll;
            if(!troll)
                return false;

            var ai = troll.AI;
            if (!ai)
                return false;

            var ability = ai.ActiveAbility;
            if (!ability)
                return false;

            var abilityRule = ability.Rule;
            if (abilityRule == null)
                return false;

            var targetingRule = abilityRule.Targeting;
            if (targetingRule == null)
                return false;

            return targetingRule.Mode != TargetingType.Self;
        }
    }

    /// <summary>
    /// Called by the grid.
    /// </summary>
    /// <param name="grid">Grid.</param>
    public void OnGridDragged(Vector2 grid)
    {
        // When no troll with a targeted ability is selected, any state other than normal is
        // cancelled: the drag stops and the machine returns to normal.
        if (!SelectedTrollIsDraggable && gridFSM.CurrentState != normal)
        {
            Singleton<Drag>.Instance.StopDrag();
            FSMService.Go(gridFSM, normal);
            return;
        }

        // A drag uses up the pending ignore, so the release that ends the drag is handled.
        if (IgnoreRelease)
        {
            // Reset ignore Release Flag.
            IgnoreRelease = false;
        }

        // Dragging after pressing a troll moves into targetAbility and shows the ability drag.
        if (gridFSM.CurrentState == trollPressed && SelectedTroll != null)
        {
            FSMService.Go(gridFSM, targetAbility);
            Singleton<Drag>.Instance.DragSpecialAbility(SelectedTroll.GetComponent<TrollAI>().ActiveAbility);
        }
    }

    /// <summary>
    /// Selects a troll. Also handles when selecting null.
    /// </summary>
    /// <param name="troll">Troll.</param>
    public bool SelectTroll(Troll troll, bool sendDeselectEvent = true)
    {
        // Passing the already selected troll does nothing and returns false.
        if (troll != SelectedTroll)
        {
            if (SelectedTroll != null)
            {
                // The previous troll is cleared first, so a refused selection still ends with
                // nothing selected.
                if (sendDeselectEvent) SelectedTroll.Settings.Select(false);
                SelectedTroll = null;
            }

            // Only a ready troll is accepted, and only while the tutorial allows interaction; the
            // result is true only when a new troll became selected.
            if (troll != null && IsTrollSelectable(troll) && Singleton<TutorialPanel>.Instance.InteractionAllowed())
            {
                SelectedTroll = troll;
                SelectedTroll.Settings.Select(true);
                return true;
            }
            // Protect from Invalid Selections.
        }
        return false;
    }

    private void OnFlagChanged(FlagDesc flag, bool enabled)
    {
    }

    void OnStateChanged(FSMDesc fsm, StateDesc toState)
    {
        if (fsm != gridFSM)
            return;

        // Cleanup depends on the state being left, not the one being entered.
        var fromState = fsm.PreviousState;

        if (fromState == targetAbility && SelectedTroll != null)
        {
            SelectTroll(null, true);
        }

        if (fromState == placeTroll)
        {
            trollSlotPanel.SelectedButton = null;
        }

        if (fromState == targetSpell)
        {
            spellSlotPanel.SelectedButton = null;
            ultimateSlotPanel.SelectedButton = null;
        }
    }

    public void OnBackgroundReleased()
    {
        // Release the down on the board.
        IsBackgroundDown = false;
        // Sets the field directly, with the same effect as the IsDown setter; ClearSelection then
        // stops the drag, clears all panels and returns to Normal.
        isDown = false;

        ClearSelection();
    }

    void OnBackgroundPressed()
    {
        IsBackgroundDown = true;
    }

    /// <summary>
    /// Returns the grid state machine to its normal state when paused.
    /// </summary>
    protected override void OnPaused()
    {
        // Leaves a state untouched when the machine is already in its default state.
        if (!gridFSM.IsInDefaultState)
            FSMService.Go(gridFSM, normal);
    }

    void OnSpellCardReleased(UpgradeRule rule)
    {
        spellSlotPanel.SelectedButton = null;
        ultimateSlotPanel.SelectedButton = null;
        // A spell without targeting was cast on press, so only a spell being targeted is cast here.
        var targeting = gridFSM.CurrentState == targetSpell;
        FSMService.Go(gridFSM, normal);

        if (targeting && IsSpellValidAtPosition())
        {
            // The spell is cast at the mouse position, which IsSpellValidAtPosition has just
            // checked.
            var gridPos = Singleton<Layout>.Instance.MouseToWorld();
            PausableSingleton<Stage>.Instance.UseSpell(gridPos, rule);
        }

        IsBackgroundDown = false;
        Singleton<Drag>.Instance.StopDrag();
    }

    public bool IsSpellValidAtPosition()
    {
        // Requires the mouse over the layout, a cell inside the stage and a cell inside the
        // tutorial interaction area; the first failing check returns false.
        if (!Singleton<Layout>.Instance.ContainsMouse())
            return false;
        var mouse = Singleton<Layout>.Instance.MouseToGrid();
        if (!PausableSingleton<Stage>.Instance.Contains(mouse))
            return false;
        if (!Singleton<TutorialPanel>.Instance.InInteractionArea(mouse))
            return false;
        return true;
    }

    void OnCardPressed(UpgradeRule rule)
    {
        // Unit cards lead to placeTroll; every other type leads to targetSpell.
        var state = rule.Type == UpgradeType.Unit ? placeTroll : targetSpell;

        if (state == placeTroll)
        {
            Singleton<Drag>.Instance.DragEntity(rule);
        }
        else
        {
            var spellLevelRule = SpellService.GetCurrentSpellLevelRule(rule.Name);
            if (spellLevelRule.Targeting != null)
            {
                Singleton<Drag>.Instance.DragSpell(rule);
            }
            else
            {
                // A spell without targeting is cast at Vector2.zero on press and the state becomes
                // normal.
                PausableSingleton<Stage>.Instance.UseSpell(Vector2.zero, rule);
                state = normal;
            }
        }

        // Pressing a card of the current mode returns here, without setting IsBackgroundDown.
        if (gridFSM.CurrentState == state)
            return;

        FSMService.Go(gridFSM, state);

        IsBackgroundDown = true;
    }

    void OnUltimateSlotClicked(UpgradeRule rule)
    {
        // Rules of any other type are ignored.
        if (rule.Type == UpgradeType.Ultimate)
        {
            PausableSingleton<Stage>.Instance.UseSpell(Vector2.zero, rule);
        }
    }

    void OnSpellSlotClicked(UpgradeRule rule)
    {
        // Ultimate rules are left to OnUltimateSlotClicked.
        if (rule.Type == UpgradeType.Ultimate)
        {
            return;
        }

        var state = rule.Type == UpgradeType.Unit ? placeTroll : targetSpell;

        // Clicking a card of the current mode toggles it off; otherwise the matching state is
        // entered and the card's rule is dragged.
        if (gridFSM.CurrentState == state)
        {
            ClearSelection();
        }
        else
        {
            FSMService.Go(gridFSM, state);
            Singleton<Drag>.Instance.DragEntity(rule);
        }
    }

    /// <summary>
    /// Sends the call to the stage class.
    /// </summary>
    /// <param name="rule">card rule.</param>
    /// <param name="grid">grid position.</param>
    void AddTroll(UpgradeRule rule, Vector2 grid)
    {
        var idleTime = Singleton<Drag>.Instance.TrollIdleTime;

        // All three must succeed, and the short circuit means Stage.AddTroll is tried only for a
        // cell in the interaction area and on the stage; the drag's idle time is passed on.
        if (Singleton<TutorialPanel>.Instance.InInteractionArea(grid)
            && PausableSingleton<Stage>.Instance.Contains(grid)
            && PausableSingleton<Stage>.Instance.AddTroll(rule, grid, idleTime: idleTime) != null)
        {
            Singleton<Sound>.Instance.PlayPlacement();
        }
        else
        {
            Singleton<Sound>.Instance.PlayPlacementFailed();
        }
        // The selection is cleared after success or failure alike, so each card press places at
        // most one troll.
        ClearSelection();
    }

    void ClearSelection()
    {
        // Drag is checked with HasInstance so this also runs when no Drag singleton exists; each
        // panel is null-checked for the same reason.
        if (Singleton<Drag>.HasInstance())
        {
            Singleton<Drag>.Instance.StopDrag();
        }
        if (trollSlotPanel != null)
        {
            trollSlotPanel.SelectedButton = null;
        }
        if (spellSlotPanel != null)
        {
            spellSlotPanel.SelectedButton = null;
        }
        if (ultimateSlotPanel != null)
        {
            ultimateSlotPanel.SelectedButton = null;
        }
        FSMService.Go(gridFSM, "Normal");
    }

    void OnTrollCardReleased(UpgradeRule rule)
    {
        // A troll is placed only if the machine is still in PlaceTroll at release; the cell comes
        // from the mouse position.
        if (gridFSM.CurrentStateName == "PlaceTroll")
        {
            var grid = Singleton<Layout>.Instance.MouseToGrid();
            AddTroll(rule, grid);
        }
        IsBackgroundDown = false;
    }
}
