/*
 * Runs one level of a lane-based battle as a pausable singleton. UpdateGeneratedLevel loads a
 * generated level and rebuilds the grid rectangles, registry, game state and army selection. Play
 * then places the level's preset units, sends both state machines to their opening states and, two
 * frames later, starts the Loop coroutine. Loop logs the start, fades the game in, starts the
 * timer and mojo income coroutines, and on each frame pops scheduled viking spawns and wave
 * warnings from GameState until LevelCompleted is set. Meanwhile PausableUpdate checks the
 * objectives and, on victory, defeat or surrender, calls Stop, reports the result and plays the
 * ending. CreateUnit, AddTroll, AddViking and RemoveUnit keep the Registry, grid reservations,
 * troll counts and static events in step, while spells and troll placement are paid in gems or
 * mojo after affordability and recharge checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brimedor;
using Brimedor.Army;
using Brimedor.StateMachine;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

/// <summary>
/// The static members and AddMojo reach the live instance through
/// PausableSingleton&lt;Stage&gt;.Instance, and its pausable update and coroutines drive the
/// running level.
/// </summary>
public class Stage : PausableSingleton<Stage> {
    /// <summary>
    /// A new Registry is made by each UpdateGeneratedLevel call. It holds every unit from
    /// CreateUnit and every projectile from CreateProjectile, along with the grid cells reserved by
    /// units.
    /// </summary>
    private Registry registry;

    /// <summary>
    /// Loop sets it to Playing at the start of a run. PausableUpdate moves it to Victory or Defeat,
    /// and Surrender() moves it to Surrender.
    /// </summary>
    private LevelState levelState;
    
    /// <summary>
    /// Both machines are driven by state name: mainFSM goes to Play in Play(), and playFSM steps
    /// through Intro, GamePlay and Ending.
    /// </summary>
    [SerializeField] private FSMDesc mainFSM;
    [SerializeField] private FSMDesc playFSM;
    
    private bool scriptedWin;

    /// <summary>
    /// The two level-ended events fire only through the static Notify methods below. The others
    /// fire here: LevelSetupEvent and LevelStartedEvent in Loop, VikingKilledEvent in RemoveUnit,
    /// VikingSpawned in AddViking with a position (not for preset vikings), UnitPlaced in AddTroll,
    /// UnitSold in SellTroll and SpellCast in UseSpell.
    /// </summary>
    public static event Action<LevelRule, LevelEndType> LevelEndedEvent;
    public static event Action<LevelRule, LevelEndType> LevelGameplayEndedEvent;
    public static event Action<LevelRule> LevelStartedEvent;
    public static event Action<LevelRule> LevelSetupEvent;
    public static event Action<Viking> VikingKilledEvent;
    public static event Action<Viking> VikingSpawned;
    public static event Action<string> UnitPlaced;
    public static event Action<string> UnitSold;
    public static event Action<UpgradeRule> SpellCast;
    /// <summary>
    /// Incremented each time Loop starts, and handed to the UpdateTime coroutine started by that
    /// run.
    /// </summary>
    private int testCount;

    public int VikingsRemoved { get; private set; }
    public bool LevelCompleted { get; private set; }
    
    public Viking Boss { get; private set; }
    
    public GameObject BossObject { get; private set; }

    public bool BossSpawned { get; private set; }
    
    /// <summary>
    /// Reset to false by Stop together with the other per-run flags.
    /// </summary>
    public bool FinishScriptedSpawnBlock { private get; set; }

    /// <summary>
    /// Set when Loop finishes fading in, and cleared by Stop or PauseGameplay. The stage clock,
    /// recharge updates and mojo income only move while it is true.
    /// </summary>
    public bool Fight { get; private set; }
    
    /// <summary>
    /// Independent of Fight: while the timer is paused, Time stands still, but UpdateTime keeps
    /// updating recharge times as long as Fight is true.
    /// </summary>
    public bool TimerPaused { get; private set; }
    
    public Registry Registry {
        get { return registry; }
    }
    
    /// <summary>
    /// GameSize and GameField describe the playable lane grid, and TotalSize and TotalField the
    /// whole level area. UpdateGridField sets all of them.
    /// </summary>
    public Vector2 GameSize { get; set; }
    public Rect GameField { get; set; }
    public Vector2 TotalSize { get; set; }
    public Rect TotalField { get; set; }
    public Rect GridRect { get; set; }

    /// <summary>
    /// Cell centres sit on integer coordinates, so the field rectangles start half a cell before
    /// the first centre, while GridRect spans from the first centre to the last.
    /// </summary>
    private void UpdateGridField() {
        int width = GeneratedLevel != null ? GeneratedLevel.Width : 9;
        int height = GeneratedLevel != null ? GeneratedLevel.Height : 5;
        
        TotalSize = new Vector2(width, height);
        TotalField = new Rect(-0.5f, -0.5f, width, height);

        int columnCount = GeneratedLevel != null ? GeneratedLevel.Lane.ColumnCount : 9;
        int rowCount = GeneratedLevel != null ? GeneratedLevel.Lane.RowCount : 5;
        
        GameSize = new Vector2(columnCount, rowCount);
        // Example: with MinColumn 0, MinRow 0 and a 9 by 5 lane, GameField covers x from -0.5 to
        // 8.5 and y from -0.5 to 4.5, and GridRect covers x from 0 to 8 and y from 0 to 4.
        GameField = new Rect(GeneratedLevel.Lane.MinColumn - 0.5f, GeneratedLevel.Lane.MinRow - 0.5f, columnCount, rowCount);
        GridRect = new Rect(GeneratedLevel.Lane.MinColumn, GeneratedLevel.Lane.MinRow, (columnCount - 1), (rowCount - 1));
    }

    /// <summary>
    /// Only y is limited, to the GameField rows; with a 5-row lane starting at row 0, a y of 6
    /// becomes 4.5 and x is kept as given. CreateProjectile uses this so projectiles never start
    /// outside the lane rows.
    /// </summary>
    public Vector2 ClampY(Vector2 pos) {
        return new Vector2(pos.x, Mathf.Clamp(pos.y, GameField.yMin, GameField.yMax));
    }
    
    public bool Contains(Vector2 grid) {
        return GameField.Contains(grid);
    }
    
    /// <summary>
    /// Live count of trolls per rule, raised in AddTroll and lowered in RemoveUnit. Loop clears it
    /// at the start of each run.
    /// </summary>
    readonly Dictionary<UnitRule, int> trollCounts = new Dictionary<UnitRule, int>();
    public int GetTrollCount(UnitRule troll) {
        return trollCounts.TryGetValue(troll);
    }

    #region LevelMethods
    /// <summary>
    /// global:: is needed because the GameState property hides the GameState type inside this
    /// class. The same applies to the static calls to UpdateRechargeTimes and ReduceRechargeTime.
    /// </summary>
    public bool IsPlaying {
        get {
            return GameState != null && GameState.State == global::GameState.GameStateType.Playing;
        }
    }

    /// <summary>
    /// Must run before Play, because Play, Loop and Time all use GeneratedLevel, gameState and
    /// registry, which are set here.
    /// </summary>
    public void UpdateGeneratedLevel(GeneratedLevel generated) {
        LevelRule = generated.LevelRule;
        GeneratedLevel = generated;
        gameState = new GameState(GeneratedLevel);
        
        StageStats.Instance.Level = LevelRule;
        UpdateGridField();
        registry = new Registry();
        
        UpdateArmy();
    }

    /// <summary>
    /// Builds the pool of options shown next to the current army selection. The steps are the same
    /// for units, spells and ultimates: start from everything selectable or unlocked, drop what is
    /// already selected, strip the level's banned names from both the selection and the pool, then
    /// sort.
    /// </summary>
    private void UpdateArmy() {
        var selection = ArmyService.FindCurrentArmyData;
        var armyRule = GeneratedLevel.Army;
        
        var units = Brimedor.UnitService.SelectableTrolls.ToList();
        // The pool keeps only what is not already selected, so no entry appears in both lists
        // passed to Initialize.
        units.RemoveAll(rule => selection.Units.Contains(rule.Name));
        if (armyRule.BannedUnits != null) {
            // Banned entries are taken out of the stored selection itself, not just hidden, so a
            // banned unit chosen earlier is no longer in the army.
            selection.Units.RemoveAll(entityName => armyRule.BannedUnits.Contains(entityName));
            units.RemoveAll(unitRule => armyRule.BannedUnits.Contains(unitRule.Name));
        }
        units.Sort(Brimedor.UnitService.Sort);
        
        var spells = SpellService.Instance.Unlocked.ToList();
        spells.RemoveAll(rule => selection.Spells.Contains(rule.Name));
        if (armyRule.BannedSpells != null) {
            selection.Spells.RemoveAll(entityName => armyRule.BannedSpells.Contains(entityName));
            spells.RemoveAll(spellRule => armyRule.BannedSpells.Contains(spellRule.Name));
        }
        spells.Sort(SpellService.Sort);
        
        var ultimates = UltimateService.Instance.Unlocked.ToList();
        ultimates.RemoveAll(rule => selection.Ultimates.Contains(rule.Name));
        if (armyRule.BannedUltimates != null) {
            selection.Ultimates.RemoveAll(entityName => armyRule.BannedUltimates.Contains(entityName));
            ultimates.RemoveAll(spellRule => armyRule.BannedUltimates.Contains(spellRule.Name));
        }
        ultimates.Sort(SpellService.Sort);
        
        selection.Initialize(armyRule, units, spells, ultimates);
    }
    
    #endregion
    #region Start

    /// <summary>
    /// Requires an earlier UpdateGeneratedLevel. Resets the global time scale, the starting mojo,
    /// the scripted-win flag and the clock before the preset units and background are created.
    /// </summary>
    public void Play() {
        PausableCoroutineBehaviour.GlobalTimeScale = 1f;
        Stopped = false;

        var startMojo = GeneratedLevel.MojoAtStart;
        Mojo.UpdateValueAndApparentImmediate(startMojo);
        scriptedWin = false;

        Time = 0;
        
        PreSpawnUnits();
        Layout.Instance.UpdateBackground();
        FSMService.Go(mainFSM, "Play");
        FSMService.Go(playFSM, "Intro");
        
        // Loop is not started directly but through InitLoop, which waits two frames first.
        StartCoroutine(InitLoop());
    }

    /// <summary>
    /// Places the level's preset units by side. Player trolls always reserve their cell, while
    /// enemy and neutral units reserve one only when their rule's Tile has ReserveGrid set. None of
    /// these go through AddTroll or AddViking, so no spawn events fire and trollCounts is not
    /// changed.
    /// </summary>
    private void PreSpawnUnits() {
        if (GeneratedLevel.Units == null) {
            return;
        }
        var count = GeneratedLevel.Units.Count;
        for (var i = 0; i < count; i++) {
            var unitSetup = GeneratedLevel.Units[i];
            switch (unitSetup.UnitRule.Side) {
                case TrollsModel.Rules.UnitSide.Player:
                    var troll = CreateUnit<TrollAI, Troll>(unitSetup.UnitRule, unitSetup.Grid, Facing.Right, unitSetup.Level);
                    troll.HealthPercent = unitSetup.HealthPercent;
                    registry.Reserve(unitSetup.Grid, troll);
                    break;
                case TrollsModel.Rules.UnitSide.Enemy:
                    // XOffset moves only the viking's position, while the cell reserved below is
                    // still the unshifted unitSetup.Grid.
                    var viking = CreateUnit<VikingAI, Viking>(unitSetup.UnitRule, unitSetup.Grid + new Vector2(unitSetup.XOffset, 0f), Facing.Left, unitSetup.Level);
                    viking.HealthPercent = unitSetup.HealthPercent;
                    if (unitSetup.UnitRule.Tile != null && unitSetup.UnitRule.Tile.ReserveGrid) {
                        registry.Reserve(unitSetup.Grid, viking);
                    }
                    break;
                case TrollsModel.Rules.UnitSide.None:
                    var unit = CreateUnit<AI, Unit>(unitSetup.UnitRule, unitSetup.Grid, Facing.Right, unitSetup.Level);
                    unit.HealthPercent = unitSetup.HealthPercent;
                    if (unitSetup.UnitRule.Tile != null && unitSetup.UnitRule.Tile.ReserveGrid) {
                        registry.Reserve(unitSetup.Grid, unit);
                    }
                    break;
                default:
                    break;
            }
        }
    }
    
    /// <summary>
    /// Clears units and abilities through DestroyUnitsAndAbilities, then removes the background
    /// that Play set up.
    /// </summary>
    public void DestroyAll() {
        DestroyUnitsAndAbilities();
        Layout.Instance.DestroyBackground();
    }
    #endregion Start
    #region Gameplay

    /// <summary>
    /// Shows a floating number at the source unit's position only when a source is given; the mojo
    /// change itself always happens, and a negative amount takes mojo away.
    /// </summary>
    public void AddMojo(int amount, Unit source = null) {
        if (source != null) {
            GameOverlay.Instance.CreateMojoNumber(source.Position, amount);
        }
        PausableSingleton<Stage>.Instance.Mojo.UpdateValueAndApparentDelta(amount);
    }

    /// <summary>
    /// The null checks let this run before any level has been loaded, when registry and GameState
    /// are still unset.
    /// </summary>
    public void DestroyUnitsAndAbilities() {
        VikingsRemoved = 0;
        if (registry != null) {
            registry.Clear();
        }
        if (GameState != null) {
            GameState.Clear();
        }
    }
    
    /// <summary>
    /// Setting LevelCompleted ends the while loops in Loop and IncreaseMojo, and makes
    /// PausableUpdate return early from the next frame on.
    /// </summary>
    public void Stop() {
        if (GameState != null) {
            GameState.StopPlay();
        }
        Fight = false;
        LevelCompleted = true;
        FinishScriptedSpawnBlock = false;
        BossSpawned = false;
        if (TutorialPanel.HasInstance()) {
            TutorialPanel.Instance.HideInteractionArea();
        }
        Stopped = true;
    }
    #endregion Gameplay
    
    /// <summary>
    /// Static so other code can raise it without holding the instance; it reports the current
    /// singleton's LevelRule and does nothing when there are no subscribers.
    /// </summary>
    public static void NotifyLevelEnded(LevelEndType levelEndType) {
        if (LevelEndedEvent != null) {
            LevelEndedEvent(PausableSingleton<Stage>.Instance.LevelRule, levelEndType);
        }
    }
    
    public static void NotifyLevelGameplayEnded(LevelEndType levelEndType) {
        if (LevelGameplayEndedEvent != null) {
            LevelGameplayEndedEvent(PausableSingleton<Stage>.Instance.LevelRule, levelEndType);
        }
    }

    /// <summary>
    /// Returns silently when the spell has no current level rule, cannot be afforded, or is still
    /// recharging. Only after all three checks pass does it start the recharge, take gems, place
    /// the spell and apply its effects.
    /// </summary>
    public void UseSpell(Vector2 position, UpgradeRule rule, bool free = false) {
        var spellLevelRule = SpellService.GetCurrentSpellLevelRule(rule.UpgradedEntityName);
        if (spellLevelRule == null) {
            return;
        }
        if (!CanAfford(rule)) {
            return;
        }
        if (!GameState.GetRechargeProgress(rule).Done) {
            return;
        }
        
        // The recharge starts before payment and effects, so a second cast in the same frame fails
        // the recharge check above. FastRecharge then shortens the recharge to 0.5.
        GameState.StartRechargeTimer(rule);
        
        if (DebugSettings.Instance.FastRecharge) {
            GameState.SetRechargeTime(rule, 0.5f);
        }

        var cost = SpellService.GetCost(rule);
        // A free cast still has to pass CanAfford above. Only the gem removal is skipped, and a
        // cost of 0 removes nothing either way.
        if (!free && cost > 0) {
            Currencies.Remove(Currency.Gems, cost);
        }

        var targeting = spellLevelRule.Targeting;

        Vector2 targetPosition;
        // Lane-targeted spells take their point from FindSpellLane. Other targeted spells are
        // clamped to GridRect and snapped on the locked axes, and spells with no targeting use the
        // raw position.
        if (targeting != null && targeting.Mode == TargetingType.SpellLane) {
            var laneTarget = Targeting.FindSpellLane(position, targeting);
            targetPosition = laneTarget.Position;
        } else {
            targetPosition = targeting != null ? AlignAndClampToGridCell(position, targeting.ColumnLock, targeting.RowLock) : position;
        }
        // Source and target are both moved to the same point before ApplyEffects reads them.
        SpellService.Source.MoveTo(targetPosition);
        SpellService.Target.MoveTo(targetPosition);
        
        PausableSingleton<GameEffects>.Instance.ApplyEffects(SpellService.Source, SpellService.Target, targeting, spellLevelRule.Effects);
        LogUpgradeRuleEvent(rule, cost);
        
        if (SpellCast != null) {
            SpellCast(rule);
        }
    }
    
    /// <summary>
    /// Clamping to GridRect happens first, so any snapping is applied to a point already inside the
    /// grid. With neither lock set, only the clamped point is returned.
    /// </summary>
    public Vector2 AlignAndClampToGridCell(Vector2 inputVector, bool horizontal, bool vertical) {
        var clamped = inputVector.Clamp(GridRect);
        return horizontal || vertical ? AlignToGrid(clamped, horizontal, vertical) : clamped;
    }

    /// <summary>
    /// Each chosen axis takes its value from position.ToGrid(), and the other axis keeps the input
    /// value.
    /// </summary>
    public Vector2 AlignToGrid(Vector2 inputPosition, bool horizontal = true, bool vertical = true) {
        var position = inputPosition;
        var floored = position.ToGrid();
        if (horizontal) {
            position.x = floored.x;
        }
        if (vertical) {
            position.y = floored.y;
        }
        return position;
    }

    /// <summary>
    /// Ultimates paid in gems are logged with the gem cost and the level's PowerLevel, ultimates
    /// with cost 0 as free, and spells and units by name. Any other type is not logged.
    /// </summary>
    private void LogUpgradeRuleEvent(UpgradeRule rule, int gemCost = 0) {
        if (rule.Type == UpgradeType.Ultimate && gemCost > 0) {
            LogUpgradeRuleEvent("CastUltimate", rule, "Gems", gemCost, "PowerLevel", GeneratedLevel.PowerLevel);
        } else if (rule.Type == UpgradeType.Ultimate && gemCost == 0) {
            LogUpgradeRuleEvent("CastFreeUltimate", rule);
        } else if (rule.Type == UpgradeType.Spell) {
            LogUpgradeRuleEvent("CastSpell", rule);
        } else if (rule.Type == UpgradeType.Unit) {
            LogUpgradeRuleEvent("PlaceUnit", rule);
        }
    }

    private void LogUpgradeRuleEvent(string eventName, UpgradeRule rule) {
        AnalyticsService.LogEvent(eventName, "Name", rule.UpgradedEntityName, "StagePlayTime", GameState.Time);
    }
    
    private void LogUpgradeRuleEvent(string eventName, UpgradeRule rule, string key0, object value0, string key1, object value1) {
        AnalyticsService.LogEvent(eventName, 
            "Name", rule.UpgradedEntityName, "StagePlayTime", GameState.Time, 
            key0, value0, 
            key1, value1);
    }

    /// <summary>
    /// Campaign is sent as -1 when the level is not a campaign level or when no campaign rule is
    /// found for it.
    /// </summary>
    private void LogEvent(string eventName) {
        var campaignId = -1f;
        if (Levels.IsCampaignLevel(LevelRule)) {
            CampaignRule campaign = Levels.GetCampaign(LevelRule);
            campaignId = campaign != null ? campaign.AnalyticsId : -1f;
        }
        
        AnalyticsService.LogEvent(eventName, 
            "AnalyticsId", LevelRule.AnalyticsId, 
            "Campaign", campaignId,
            "StagePlayTime", GameState.Time);
    }

    private void LogEvent(string eventName, string key0, object param0, string key1, object param1, string key2, object param2) {
        var campaignId = -1f;
        if (Levels.IsCampaignLevel(LevelRule)) {
            CampaignRule campaign = Levels.GetCampaign(LevelRule);
            campaignId = campaign != null ? campaign.AnalyticsId : -1f;
        }
        
        AnalyticsService.LogEvent(eventName, 
            "AnalyticsId", LevelRule.AnalyticsId, 
            "Campaign", campaignId,
            "StagePlayTime", GameState.Time,
            key0, param0, key1, param1, key2, param2);
    }

    /// <summary>
    /// Runs for the life of the coroutine. Each frame it adds deltaTime to the stage clock only
    /// while Fight is true and the timer is not paused, and it updates recharge times whenever
    /// Fight is true.
    /// </summary>
    private IEnumerator UpdateTime(int testCount) {
        Time = 0f;
        while (true) {
            if (Fight) {
                if (!TimerPaused) {
                    Time += deltaTime;
                }
                global::GameState.UpdateRechargeTimes();
            }
            yield return null;
        }
    }

    /// <summary>
    /// Gameplay and the timer are paused through separate flags, so one can be resumed without the
    /// other.
    /// </summary>
    public void PauseGameplay() {
        Fight = false;
    }
    public void PauseTimer() {
        TimerPaused = true;
    }
    public void ResumeTimer() {
        TimerPaused = false;
    }
    public void ResumeGameplay() {
        Fight = true;
    }

    /// <summary>
    /// Keeps Stopped set for two frames before the main loop starts as a pausable coroutine.
    /// </summary>
    private IEnumerator InitLoop() {
        Stopped = true;
        yield return null;
        yield return null;
        Stopped = false;
        StartPausableCoroutine(Loop());
    }

    /// <summary>
    /// Resets the per-run boss, troll count and level state first, then raises LevelSetupEvent
    /// before the fade. Fighting and the clock start only after ShowGame finishes.
    /// </summary>
    private IEnumerator Loop() {
        LogEvent("StartStage");
        LoginServer.Execute("Stage/Start", ServerRequest.Default);
        Levels.IncrementAttempts(LevelRule.Name);
        LevelCompleted = false;
        levelState = LevelState.Playing;
        BossSpawned = false;
        Boss = null;
        BossObject = null;
        trollCounts.Clear();
        if (LevelSetupEvent != null) {
            LevelSetupEvent(LevelRule);
        }
        if (PausableSingleton<CameraEffect>.HasInstance()) {
            PausableSingleton<CameraEffect>.Instance.ShowPlayArea();
        } else {
            Log.ErrorNullRef("Game", "CameraEffect", this);
        }

        yield return FadeToBlack.Instance.ShowGame();

        Fight = true;
        GameState.StartPlay();

        StartPausableCoroutine(UpdateTime(testCount++));
        // Mojo income runs only when the level allows mojo and has a positive rate, which also
        // keeps the division in IncreaseMojo from being by zero.
        if (!GeneratedLevel.MojoDisabled && GeneratedLevel.MojoPerSecond > 0) {
            StartPausableCoroutine(IncreaseMojo());
        }
        FSMService.Go(playFSM, "GamePlay");
        
        if (LevelStartedEvent != null) {
            LevelStartedEvent(LevelRule);
        }

        // Each frame, until every viking has spawned, this asks GameState for at most one due
        // spawn and one milestone. An empty field triggers SpeedUp.
        while (!LevelCompleted) {
            if (!GameState.AllVikingsSpawned) {
                var vikingCount = registry.FindVikings().Count;
                if (vikingCount == 0) {
                    GameState.SpeedUp();
                }
                
                var nextSpawn = GameState.PopSpawn();
                if (nextSpawn != null) {
                    AddViking(nextSpawn);
                }
                
                var nextMilestone = GameState.PopMilestone();
                if (nextMilestone) {
                    GameOverlay.Instance.PlayWaveWarning();
                }
            }
            yield return null;
        }
        // Reached after Stop has set LevelCompleted.
        GameState.StopPlay();
    }

    /// <summary>
    /// Returns false for a null rule, when no Stage instance exists, or for a rule type other than
    /// unit, spell or ultimate. Ultimates use the same gem check as spells.
    /// </summary>
    public bool CanAfford(UpgradeRule rule) {
        if (rule == null) {
            Log.WarnNullRef("Game", "UpgradeRule in CanAfford", this);
            return false;
        }

        if (PausableSingleton<Stage>.HasInstance()) {
            if (rule.Type == UpgradeType.Unit) {
                return CanAffordTroll(rule);
            } else if (rule.Type == UpgradeType.Spell) {
                return CanAffordSpell(rule);
            } else if (rule.Type == UpgradeType.Ultimate) {
                return CanAffordSpell(rule);
            }
        }
        return false; 
    }

    public void AddViking(SpawnTime nextSpawn) {
        var vikingRule = nextSpawn.EnemyRule;
        var lane = nextSpawn.Lane;
        var level = nextSpawn.Level;
        AddViking(vikingRule, lane, level);
    }
    
    /// <summary>
    /// Vikings enter from the right edge of the whole level area; with a level 9 wide,
    /// TotalField.xMax is 8.5, so a rule offset of 1 and lane 2 gives a start of (9.5, 2).
    /// </summary>
    public void AddViking(UnitRule vikingRule, int lane, int vikingLevel) {
        Vector2 start = new Vector2(TotalField.xMax, lane);
        start.x += vikingRule.VikingSpawnXOffset;
        AddViking(vikingRule, start, vikingLevel);
    }


    /// <summary>
    /// Pays mojo in steps of 5. With MojoPerSecond 2 the step time is 2.5 s, so 5 mojo arrive every
    /// 2.5 s. Leftover time is kept by subtracting rather than resetting, and at most one payment
    /// is made per frame. Time here comes from UnityEngine.Time.deltaTime and only builds up while
    /// Fight is true.
    /// </summary>
    private IEnumerator IncreaseMojo() {
        float time = 0f;
        while (!LevelCompleted) {
            if (Fight) {
                time += UnityEngine.Time.deltaTime;
                float targetTime = 5.0f / GeneratedLevel.MojoPerSecond;
                if (time >= targetTime) {
                    Mojo.UpdateValueAndApparent(5 + Mojo.Value);
                    time -= targetTime;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Does nothing until a level is loaded, and nothing after it has ended. An objective failure
    /// is checked before completion, so a frame with both counts as a defeat.
    /// </summary>
    protected override void PausableUpdate() {
        if (LevelCompleted || LevelRule == null || GeneratedLevel == null) {
            return;
        }
        
        GameObject reason = null;
        
        if (levelState == LevelState.Playing) {
            gameState.Update();
            if (gameState.Objectives.AnyObjectivesFailed) {
                levelState = LevelState.Defeat;
                reason = gameState.Objectives.FailureReason;
            } else if (gameState.Objectives.AllObjectivesCompleted) {
                levelState = LevelState.Victory;
            }
        }

        // Stop sets LevelCompleted, so the early return above stops the end-of-level branch below
        // from running on any later frame.
        if (levelState != LevelState.Playing) {
            Stop();
        }
        
        switch (levelState) {
            case LevelState.Victory:
                var armyRules = ArmyService.FindCurrentArmyData.Units
                    .Where(upgradeName => !string.IsNullOrEmpty(upgradeName))
                    .Select(Upgrades.UpgradeRule);
                var armyUnitsToLog = armyRules.Where(rule => rule != null).Select(rule => rule.Id).ToList();
                var armySpellRules = ArmyService.FindCurrentArmyData.Spells
                    .Where(upgradeName => !string.IsNullOrEmpty(upgradeName))
                    .Select(Upgrades.UpgradeRule);
                var armySpellsToLog = armySpellRules.Where(rule => rule != null).Select(rule => rule.Id).ToList();
                var totalTrollsLost = StageStats.Instance.TotalTrollsLost;
                // Stars come from trolls lost in the level: 0 lost gives 3 stars, 1 to 3 lost give
                // 2, and 4 or more give 1.
                var starScore = totalTrollsLost == 0 ? 3 : totalTrollsLost <= 3 ?  2 : 1;
                LoginServer.Execute("Stage/End", new EndStageRequest {
                    ArmySpells = armySpellsToLog,
                    ArmyUnits = armyUnitsToLog,
                    Stars = starScore,
                }, null);
                // EndLevel logs the result before Levels.Complete records it, so the log can still
                // tell a first-time victory from a repeat.
                EndLevel(reason, LevelVictory.Instance.Do(starScore, totalTrollsLost, false), levelState, starScore);
                if (LevelRule != null && LevelRule.Type != LevelType.Scenario) {
                    Levels.Complete(LevelRule.Name, starScore);
                }
                break;
            case LevelState.Defeat:
                var defeatArmyRules = ArmyService.FindCurrentArmyData.Units
                    .Where(upgradeName => !string.IsNullOrEmpty(upgradeName))
                    .Select(Upgrades.UpgradeRule);
                var defeatArmyUnitsToLog = defeatArmyRules.Where(rule => rule != null).Select(rule => rule.Id).ToList();
                var defeatArmySpellRules = ArmyService.FindCurrentArmyData.Spells
                    .Where(upgradeName => !string.IsNullOrEmpty(upgradeName))
                    .Select(Upgrades.UpgradeRule);
                var defeatArmySpellsToLog = defeatArmySpellRules.Where(rule => rule != null).Select(rule => rule.Id).ToList();
                LoginServer.Execute("Stage/End", new EndStageRequest {
                    ArmySpells = defeatArmySpellsToLog,
                    ArmyUnits = defeatArmyUnitsToLog,
                    Stars = 0,
                }, null);
                EndLevel(reason, LevelDefeat.Instance.Do(false), levelState, 0);
                break;
            // Surrender skips the server report and the focus on a cause, and always ends with 0
            // stars.
            case LevelState.Surrender:
                EndLevel(null, LevelSurrender.Instance.Do(false), levelState, 0);
                break;
            case LevelState.Playing:
                break;
            default:
                // Reached only for a LevelState value that none of the cases above handles.
                throw new ArgumentOutOfRangeException();
        }
    }
    
    /// <summary>
    /// Stored in GameState, so reading or setting it before UpdateGeneratedLevel has made a
    /// GameState would fail.
    /// </summary>
    public float Time { get {
            return GameState.Time;
        }
        set {
            GameState.Time = value;
        }
    }

    /// <summary>
    /// Stage time divided by the level's total duration and limited to 0 to 1; for example 30 s of
    /// a 120 s level gives 0.25. Without a level the divisor is 1.
    /// </summary>
    public float WaveProgressPercent {
        get { return Mathf.Clamp01(Time / (GeneratedLevel != null ? GeneratedLevel.TotalDuration : 1f));}
    }

    public bool ScriptedWin {
        get { return scriptedWin; }
        set { scriptedWin = value; }
    }

    public LevelRule LevelRule { get; private set; }
    public GeneratedLevel GeneratedLevel { get; private set; }
    Resource mojo = new Resource();
    public Resource Mojo {
        get { return mojo; }
        set { mojo = value; }
    }

    private GameState gameState;
    public GameState GameState {
        get {
            return gameState;
        }
    }

    /// <summary>
    /// Logs the result with its stars and attempt count, moves playFSM to Ending, then runs the
    /// lead-in before the result action.
    /// </summary>
    private void EndLevel(GameObject reasonObject, IEnumerator action, LevelState state, int stars) {
        LogEvent("FinishStage", "Result", LeveStateToString(state, LevelRule), "Stars", stars, "Attempts", Levels.Attempts(LevelRule.Name));
        FSMService.Go(playFSM, "Ending");
        StartCoroutine(FocusOnReasonForEnd(reasonObject, action, state));
    }

    private static string LeveStateToString(LevelState state, LevelRule rule) {
        switch (state) {
            case LevelState.Victory:
                return Levels.IsCompleted(rule) ? "Victory" : "FirstTimeVictory";
            case LevelState.Defeat:
                return "Defeat";
            case LevelState.Surrender:
                return "Surrender";
            default:
                return "Playing";
        }
    }

    /// <summary>
    /// Victory plays a celebration for RavePartyDuration. Defeat with a cause waits FocusDelay and
    /// moves the camera onto that object. Only then does the result coroutine start.
    /// </summary>
    private IEnumerator FocusOnReasonForEnd(GameObject reasonObject, IEnumerator action, LevelState state) {
        if (state == LevelState.Victory) {
            RaveParty();
            yield return new WaitForSeconds(Constants.Instance.RavePartyDuration);
        } else if (reasonObject) {
            yield return new WaitForSeconds(Constants.Instance.FocusDelay);
            yield return StartCoroutine(PausableSingleton<CameraEffect>.Instance.FocusOn(reasonObject, Constants.Instance.FocusDuration));
        }
        StartCoroutine(action);
    }

    /// <summary>
    /// Each living troll with settings celebrates after its own random delay of 0 to 0.25;
    /// destroyed, dead or settings-less trolls are skipped.
    /// </summary>
    private void RaveParty() {
        var trolls = Registry.FindTrolls(Matchers.AllTrollsInGridMatcher);
        foreach (var troll in trolls) {
            if (!troll || troll.Dead || !troll.Settings) {
                continue;
            }
            troll.Settings.Celebrate(Random.value * 0.25f);
        }
    }
    #region Units

    /// <summary>
    /// The refund is the troll's mojo cost scaled by its health and the sell factor, rounded to a
    /// multiple of 5. For example, a cost of 100 at 0.5 health with factor 0.5 gives 100 × 0.5 ×
    /// 0.5 / 5 = 5, and the refund is 25.
    /// </summary>
    public void SellTroll(Troll troll) {
        var healthPercent = troll.HealthPercent;
        var refund = 5 * Mathf.RoundToInt(troll.MojoCost * healthPercent * Rules.Settings.Battle.MojoSellFactor / 5f);
        var cooldown = Rules.Settings.Battle.CooldownSellFactor * healthPercent;
        var unitName = troll.UnitRule.Name;
        // The troll's recharge is shortened in proportion to its remaining health before the troll
        // is destroyed.
        global::GameState.ReduceRechargeTime(unitName, cooldown);
        Mojo.UpdateValueAndApparentDelta(refund);
        Sound.Instance.PlaySellTroll();
        MojoEffectManager.Instance.Harvest(troll.Position, refund);
        if (UnitSold != null) {
            UnitSold(unitName);
        }
        DestroyUnit(troll);
    }

    /// <summary>
    /// Returns null when the cell is already reserved, and, unless forced, when mojo or recharge
    /// fall short. A forced placement skips payment and recharge but is still counted, logged and
    /// reported.
    /// </summary>
    public Troll AddTroll(UpgradeRule rule, Vector2 grid, bool forced = false, float idleTime = -1f)
    {
        if (registry.IsReserved(grid)) {
            return null;
        }
        if (!forced) {
            if (!CanAfford(rule)) {
                return null;
            }

            if (!GameState.GetRechargeProgress(rule).Done) {
                return null;
            }
            // Recharge starts before mojo is deducted, the same order as in UseSpell.
            GameState.StartRechargeTimer(rule);
            
            if (DebugSettings.Instance.FastRecharge) {
                GameState.SetRechargeTime(rule, 0.5f);
            }
            Mojo.UpdateValueAndApparentDelta(-UnitService.GetCost(rule));
        }

        var unitRule = UnitService.GetRule(rule);
        var level = Upgrades.Instance.UpgradeLevel(rule.UpgradedEntityName);
        var troll = CreateUnit<TrollAI, Troll>(unitRule, grid, Facing.Right, level);
        // Counting is done here rather than in CreateUnit, so only trolls placed through this
        // method are added.
        trollCounts[unitRule] = trollCounts.TryGetValue(unitRule) + 1;
        troll.OnSpawn(idleTime, false);
        registry.Reserve(grid, troll);
        
        LogUpgradeRuleEvent(rule);

        if (UnitPlaced != null) {
            UnitPlaced(troll.UnitRule.Name);
        }

        return troll;
    }

    /// <summary>
    /// Logs an error and returns when creation gives null. Otherwise it spawns the viking, records
    /// it in the stage stats and reserves the cell returned by position.ToGrid().
    /// </summary>
    public void AddViking(UnitRule vikingRule, Vector2 position, int vikingLevel) {
        var viking = CreateUnit<VikingAI, Viking>(vikingRule, position, Facing.Left, vikingLevel);
        if (viking == null) {
            Log.ErrorNullRef("Game", "Viking", this);
            return;
        }
        viking.OnSpawn(0f, true);
        StageStats.Instance.VikingAdded(viking);
        registry.Reserve(position.ToGrid(), viking);

        if (VikingSpawned != null) {
            VikingSpawned(viking);
        }
    }

    /// <summary>
    /// Builds a new GameObject named after the rule, adds the AI and unit components, and links
    /// both to the pooled settings object. Rule, level, facing, position and spawn time are all set
    /// before the unit is registered and added to the stage.
    /// </summary>
    public TUnit CreateUnit<TAi, TUnit>(UnitRule rule, Vector2 position, Facing facing, int level) where TAi : AI where TUnit : Unit {
        var gameObject = new GameObject(rule.Name);
        var ai = gameObject.AddComponent<TAi>();
        var unit = gameObject.AddComponent<TUnit>();
        
        // The pooled settings object is placed under the new GameObject's transform, with the zero
        // vector passed as its position.
        var unitSettings = PoolService.Get(rule, gameObject.transform, default(Vector3));

        unit.AI = ai;
        unit.Settings = unitSettings;
        ai.Unit = unit;
        ai.Settings = unitSettings;
        
        unit.Level = level;
        unit.UnitRule = rule;
        unit.Facing = unit.DefaultFacing;
        unit.Position = position;
        
        // SpawnTime is the stage clock, not Unity's time.
        unit.SpawnTime = Time;

        // The unit is registered before AddUnitToStage and before any attached unit is created.
        registry.Add(unit);
        unit.AddUnitToStage();
        if (rule.AttachedUnit != null) {
            unit.CreateAttachedUnit();
        }
        return unit;
    }
    

    /// <summary>
    /// Only y is clamped to the lane rows. When the pool gives nothing, an error naming the
    /// requested position is logged and null is returned.
    /// </summary>
    public Projectile CreateProjectile(EntityDesc entityDesc, Vector2 position) {
        var clampedPosition = ClampY(position);
        var gameObject = AssetHelper.GetFromPool(entityDesc, clampedPosition, null);
        if (gameObject == null) {
            Log.Error("Game", ErrorCode.UnexpectedNull, "Unable to create " + entityDesc + " at " + position, this);
            return null;
        }
        var projectile = gameObject.GetComponent<Projectile>();
        projectile.Desc = entityDesc;
        projectile.Facing = projectile.DefaultFacing;
        projectile.Position = clampedPosition;
        registry.Add(projectile);
        return projectile;
    }
    
    public void DestroyUnit(Unit unit, bool count = true)
    {
        RemoveUnit(unit, count);
    }

    public void RemoveUnit(Unit unit, bool count = true, bool remove = true)
    {
        // Only a unit the registry actually held is taken off the stage, counted or reported. The
        // pool release below runs either way, unless remove is false (a corpse kept for its death).
        if (registry.Remove(unit)) {
            unit.RemoveUnitFromStage();
            // Only vikings removed with count true raise VikingsRemoved and fire
            // VikingKilledEvent.
            if (unit is Viking && count) {
                VikingsRemoved += 1;
                if (VikingKilledEvent != null) {
                    VikingKilledEvent(unit as Viking);
                }
            }

            // Lowers the live count for this troll's rule.
            if (unit is Troll) {
                var unitRule = (unit as Troll).UnitRule;
                var trollCount = trollCounts.TryGetValue(unitRule);
                trollCounts[unitRule] = trollCount - 1;
            }
        }
        
        // With remove false the unit leaves the registry but its GameObject is not returned to the
        // pool here.
        if (remove) {
            PoolService.Destroy(unit.GameObject);
        }
    }

    /// <summary>
    /// Removes the projectile from the registry only, with no pool release in this method.
    /// </summary>
    public void DestroyProjectile(Projectile projectile) {
        registry.Remove(projectile);
    }

    #endregion
    #region Economy

    /// <summary>
    /// Mojo covers the cost, or the level has mojo turned off, in which case any troll can be
    /// afforded.
    /// </summary>
    public bool CanAffordTroll(UpgradeRule rule) {
        return UnitService.GetCost(rule) <= Mojo.Value || (GeneratedLevel != null && GeneratedLevel.MojoDisabled);
    }

    /// <summary>
    /// A cost of 0 is always affordable; otherwise the cost must not exceed the player's gems.
    /// </summary>
    public bool CanAffordSpell(UpgradeRule rule) {
        var value = SpellService.GetCost(rule);
        var availableGem = Currencies.Get(Currency.Gems);
        return value == 0 || value <= availableGem;
    }
    #endregion

    #region Controls

    /// <summary>
    /// Takes effect on the next PausableUpdate, and only while the level has not already completed.
    /// </summary>
    public void Surrender() {
        levelState = LevelState.Surrender;
    }

    /// <summary>
    /// Completes every objective, so the next PausableUpdate ends the level as a victory unless an
    /// objective has also failed.
    /// </summary>
    public void DebugCompleteCurrentLevel(int score) {
        gameState.Objectives.CompleteAll();
    }
    #endregion

    /// <summary>
    /// Does nothing without a Stage or registry. The vikings are copied into a list before any are
    /// killed, so the loop runs over a fixed set even if Kill changes the registry.
    /// </summary>
    public static void KillAllVikings() {
        if (!PausableSingleton<Stage>.HasInstance() || PausableSingleton<Stage>.Instance.Registry == null) {
            return;
        }
        var allVikings = PausableSingleton<Stage>.Instance.Registry.FindVikings(Matchers.AllVikingsInGridMatcher).ToList();
        for (var index = 0; index < allVikings.Count; index++) {
            var viking = allVikings[index];
            if (viking != null) {
                viking.Kill(Death.Regular, null);
            }
        }
    }
}
