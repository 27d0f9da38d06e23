/*
 * Base behaviour for an in-level tutorial, driven by the static Stage events. On level setup and
 * level start, the subclass's ShouldPlayThisTutorial decides whether SetupTutorial and
 * StartTutorial run, and Running marks a started tutorial so that the end of gameplay can stop and
 * clear it. Subclasses build their steps from coroutine helpers that open a guide, focus and
 * enable a unit, spell or ultimate button, wait while it is ready, then close the guide and clear
 * the overlays. Most other members are thin wrappers over the tutorial singletons, and two
 * reminder loops show tips at intervals during a fight.
 */
using System;
using System.Collections;
using System.Linq;
using Brimedor.Army;
using TrollsModel;
using TrollsModel.Rules;
using TrollsModel.TutorialRules;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Brimedor.Tutorial {
  public abstract class TutorialStage : PausableCoroutineBehaviour {
    /// <summary>
    /// Reminder timers for the unit and spell tip loops. Each timer grows with frame time and is
    /// reset when the player places a unit or casts a spell.
    /// </summary>
    [SerializeField] private ReminderSettings useTrollsReminder;
    [SerializeField] private ReminderSettings useSpellsReminder;

    /// <summary>
    /// Asked on both level setup and level start. A level refused here gets neither SetupTutorial
    /// nor StartTutorial, and Running stays false.
    /// </summary>
    protected abstract bool ShouldPlayThisTutorial(LevelRule levelRule);

    /// <summary>
    /// Called after Running is set to true, so a stop at the end of gameplay will clear whatever
    /// this method begins.
    /// </summary>
    protected abstract void StartTutorial();

    protected TutorialStage() { }

    /// <summary>
    /// How long each reminder tip stays on screen; passed to ReminderSettings.ShowTips.
    /// </summary>
    [SerializeField] private float tipsDuration = 5f;

    /// <summary>
    /// Set only when the tutorial starts. StopTutorial does nothing while it is false.
    /// </summary>
    protected bool Running { get; set; }

    /// <summary>
    /// Subscribes to static Stage events, and unsubscribes when destroyed.
    /// </summary>
    public override void Awake() {
      base.Awake();
      Stage.LevelSetupEvent += OnLevelSetupEvent;
      Stage.LevelStartedEvent += OnLevelStartedEvent;
      Stage.LevelGameplayEndedEvent += OnLevelGameplayEndedEvent;
    }

    /// <summary>
    /// The Stage events are static, so without this removal they would keep calling handlers on a
    /// destroyed object.
    /// </summary>
    public void OnDestroy() {
      Stage.LevelSetupEvent -= OnLevelSetupEvent;
      Stage.LevelStartedEvent -= OnLevelStartedEvent;
      Stage.LevelGameplayEndedEvent -= OnLevelGameplayEndedEvent;
    }

    /// <summary>
    /// Every end of gameplay reaches StopTutorial, which returns at once if this tutorial never
    /// started.
    /// </summary>
    private void OnLevelGameplayEndedEvent(LevelRule rule, LevelEndType type) {
      StopTutorial();
    }

    private void OnLevelSetupEvent(LevelRule levelRule) {
      if (!ShouldPlayThisTutorial(levelRule)) return;

      SetupTutorial();
    }

    private void OnLevelStartedEvent(LevelRule levelRule) {
      if (!ShouldPlayThisTutorial(levelRule)) return;

      Running = true;
      StartTutorial();
    }

    protected virtual void DoStopTutorial() { }

    protected virtual void SetupTutorial() { }

    /// <summary>
    /// The subclass hook runs first. Then the shared UI is cleared and all coroutines on this
    /// behaviour are stopped, which ends any helper waits still in progress. Clearing Running makes
    /// a second call do nothing.
    /// </summary>
    private void StopTutorial() {
      if (!Running) return;
      DoStopTutorial();
      // The panel may already be gone when gameplay ends, so Clear is guarded, as is the panel
      // use in ClearAllTutorial below.
      if (Singleton<TutorialPanel>.HasInstance()){
        Singleton<TutorialPanel>.Instance.Clear();
      }
      ClearAllTutorial();
      StopAllCoroutines();
      Running = false;
    }


    /// <summary>
    /// Waits through the fight until the leftmost viking reaches the lowest column of the field,
    /// then shows the ultimate guide once with play paused. The coroutine ends after that, or when
    /// the fight ends. The army must list at least one ultimate, since First throws on an empty
    /// sequence.
    /// </summary>
    protected IEnumerator ForceCurrentUltimate() {
      ArmyData army = Brimedor.Army.ArmyService.FindCurrentArmyData;
      string ultimate = army.Ultimates.First();
      if (!string.IsNullOrEmpty(ultimate)) {

        // The field's xMin is truncated to an int for comparison with the viking's grid column.
        var minLane = (int)PausableSingleton<Stage>.Instance.TotalField.xMin;
        UnityEngine.Debug.Log("checking if viking is in lane: " + minLane);
        while (PausableSingleton<Stage>.Instance.Fight) {
          Viking viking = PausableSingleton<Stage>.Instance.Registry.FindViking(Matchers.LeftmostVikingInGridMatcher);
          if (viking != null) {
            if (viking.Grid.x == minLane) {
              // PauseCount is raised before the guide and lowered after it, so the pause lasts as
              // long as ShowUltimateTutorial runs.
              PausableSingleton<Pause>.Instance.PauseCount++;
              yield return StartCoroutine(ShowUltimateTutorial(ultimate, "TUTORIAL_LOSE_ULTIMATE_GUIDE", GuidePosition.BottomLeft));
              PausableSingleton<Pause>.Instance.PauseCount--;
              break;
            }
          }
          yield return null;
        }
      }
    }

    /// <summary>
    /// Tops the stage mojo up to at least the given amount, then waits until the mojo label's
    /// counter reaches its target. Example: with mojo 30 and a need of 50, it adds 20; with mojo
    /// 60, nothing is added and the coroutine ends at once.
    /// </summary>
    protected IEnumerator DoEnsureMojoAvailable(int mojo) {
      var currentMojo = PausableSingleton<Stage>.Instance.Mojo;
      if (currentMojo.Value < mojo) {
        var diff = mojo - currentMojo.Value;
        PausableSingleton<Stage>.Instance.AddMojo(diff);
        while (!SingletonMonoBehaviour<MojoLabel>.Instance.IsCounterAtTargetValue) {
          yield return null;
        }
      }
    }

    /// <summary>
    /// Makes the ultimate free, focuses and enables its button, and opens a guide that neither
    /// pauses play nor closes on click. It then waits frame by frame while IsReady holds for the
    /// ultimate. Afterwards it clears the free flag, closes the guide and clears the overlays.
    /// </summary>
    protected IEnumerator ShowUltimateTutorial(string ultimateName, string guide = "TUTORIAL_USE_ULTIMATE_GUIDE", GuidePosition position = GuidePosition.TopLeft) {
      SetUltimateFree(ultimateName, true);
      yield return ShowTutorialAtUltimate(ultimateName, true, false, TutorialFocusRule.Default, true, null);
      yield return new WaitForSeconds(0.2f);
      SetUltimateButtonActive(ultimateName, true);
      yield return WaitForFocusToComplete();
      yield return OpenGuide(guide, position, false, false);
      while (IsReady(ultimateName)) {
        yield return null;
      }
      if (Singleton<TutorialFocus>.HasInstance()) {
        Singleton<TutorialFocus>.Instance.FinishStart();
      }
      SetUltimateFree(ultimateName, false);
      CloseGuide();
      ClearAllTutorial();
    }

    /// <summary>
    /// Opens the guide first, then focuses and enables the spell button. After the focus ends, it
    /// plays a hand drag from the spell slot to the grid cell and waits while the spell is still
    /// ready before closing the guide and clearing the overlays.
    /// </summary>
    protected IEnumerator ShowSpellTutorial(string guide, string spellName, Vector2 grid) {
      yield return OpenGuide(guide, GuidePosition.TopLeft, false, false);
      yield return new WaitForSeconds(0.2f);
      yield return ShowTutorialAtSpell(spellName, true, false, TutorialFocusRule.Default, false, null);
      yield return new WaitForSeconds(0.5f);
      SetSpellButtonActive(spellName, true);
      yield return WaitForFocusToComplete();
      yield return new WaitForSeconds(1f);
      if (Singleton<TutorialFocus>.HasInstance()) {
        Singleton<TutorialFocus>.Instance.FinishStart();
      }

      yield return DragHandFromSpellSlotToGrid(spellName, grid);
      yield return new WaitForSeconds(0.4f);
      while (IsReady(spellName)) {
        yield return null;
      }
      CloseGuide();
      ClearAllTutorial();
    }

    /// <summary>
    /// The target cell moves right past reserved cells. Example: for grid (2, 1) with (2, 1) and
    /// (3, 1) reserved, the unit is shown at (4, 1). The check runs again before the drag hint
    /// because cells may become reserved during the waits.
    /// </summary>
    protected IEnumerator ShowUnit(string guide, string unitName, Vector2 grid, TutorialFocusRule focusRule) {
      while (PausableSingleton<Stage>.Instance.Registry.IsReserved(grid)) {
        grid.x++;
      }
      LimitInteractionArea(grid);
      if (!string.IsNullOrEmpty(guide)) {
        yield return OpenGuide(guide, GuidePosition.BottomLeft, false, false);
      }
      // Makes sure mojo covers the unit's cost before the player is pointed at its button.
      yield return StartCoroutine(DoEnsureMojoAvailable(UnitService.GetCost(unitName)));
      yield return ShowTutorialAtUnit(unitName, true, false, focusRule, false, null);
      yield return new WaitForSeconds(0.5f);
      SetUnitButtonActive(unitName, true);
      // The focus wait and FinishStart apply only when a focus rule was given.
      if (focusRule != null) {
        yield return WaitForFocusToComplete();
      }
      // Waits one second at most, and ends early once the unit is no longer ready.
      yield return new WaitForSecondsOrFunc(1f, () => !IsReady(unitName));
      if (focusRule != null) {
        if (Singleton<TutorialFocus>.HasInstance()) {
          Singleton<TutorialFocus>.Instance.FinishStart();
        }
      }

      while (PausableSingleton<Stage>.Instance.Registry.IsReserved(grid)) {
        grid.x++;
      }
      LimitInteractionArea(grid);
      // The drag hint is not yielded, so it plays while the loop below runs.
      DragHandFromUnitSlotToGrid(unitName, grid);
      // While IsReady holds, the mojo is topped up every frame so the unit's cost stays covered.
      while (IsReady(unitName)) {
        yield return StartCoroutine(DoEnsureMojoAvailable(UnitService.GetCost(unitName)));
        yield return null;
      }
      CloseGuide();
      ClearAllTutorial();
    }

    /// <summary>
    /// Walks the selectable upgrade rules in order, skipping null rules and names in except, and
    /// returns the first one whose cost is at or below the current mojo. It returns null when none is.
    /// </summary>
    protected static string FindAffordableTroll(params string[] except) {
      var mojo = PausableSingleton<Stage>.Instance.Mojo.Value;
      foreach (UpgradeRule rule in Singleton<UnitService>.Instance.SelectableUpgradeRules) {
        if (rule == null) continue;
        if (except != null && except.Length > 0 && except.Contains(rule.UpgradedEntityName)) continue;
        int cost = UnitService.GetCost(rule);
        if (cost <= mojo) {
          return rule.UpgradedEntityName;
        }
      }
      return null;
    }


    /// <summary>
    /// These wrappers start the waits on this behaviour, so the StopAllCoroutines call in
    /// StopTutorial also ends them.
    /// </summary>
    public Coroutine WaitForTipsToClose() {
      return StartCoroutine(DoWaitForTipsToClose());
    }

    protected Coroutine WaitForPrefabMoveToFinish() {
      return StartCoroutine(DoWaitForPrefabMoveToFinish());
    }

    protected Coroutine WaitUntilUnitIsDead(Unit unit) {
      return StartCoroutine(DoWaitUntilUnitIsDead(unit));
    }

    protected Coroutine WaitForFocusToComplete() {
      return StartCoroutine(DoWaitForFocusToComplete());
    }

    protected Coroutine WaitForGuideToClose() {
      return StartCoroutine(DoWaitForGuideToClose());
    }


    private IEnumerator DoWaitForTipsToClose() {
      while (Singleton<TutorialTips>.Instance.IsOpen) {
        yield return null;
      }
    }

    private IEnumerator DoWaitForPrefabMoveToFinish() {
      while (Singleton<TutorialPrefabMove>.Instance.IsActive) {
        yield return null;
      }
    }

    /// <summary>
    /// Ends when the unit reference is null or its health percent is zero or below.
    /// </summary>
    private static IEnumerator DoWaitUntilUnitIsDead(Unit viking) {
      while (viking != null && viking.HealthPercent > 0) {
        yield return null;
      }
    }

    /// <summary>
    /// Ends at once when no TutorialFocus exists.
    /// </summary>
    private static IEnumerator DoWaitForFocusToComplete() {
      if (Singleton<TutorialFocus>.HasInstance()) {
        while (Singleton<TutorialFocus>.Instance.IsFocusing) {
          yield return null;
        }
      }
    }

    private static IEnumerator DoWaitForGuideToClose() {
      while (Singleton<Guide>.Instance.IsOpen) {
        yield return null;
      }
    }


    /// <summary>
    /// Resets every tutorial overlay: the interaction area if a panel exists, forcing, the hand
    /// drag and tap hints, the arrow and the focus.
    /// </summary>
    protected void ClearAllTutorial() {
      if (Singleton<TutorialPanel>.HasInstance()) {
        Singleton<TutorialPanel>.Instance.HideInteractionArea();
      }
      TutorialController.EndForcing();
      HideHandDrag();
      HideHandTap();
      HideArrow();
      HideFocus();
    }

    protected void LimitInteractionArea(Vector2 grid) {
      Singleton<TutorialPanel>.Instance.ShowGridMarker(grid);
    }

    /// <summary>
    /// Returns the row of the first viking, in registry order, that stands at or left of column
    /// vikingX and has no troll in its row; returns -1 if there is none. Example: vikings at (3, 2)
    /// and (5, 1), a troll in row 2 and vikingX 4 give -1, because the first viking's row is
    /// covered and the second is too far right.
    /// </summary>
    protected static int FindUndefendedLane(int vikingX) {
      var vikings = PausableSingleton<Stage>.Instance.Registry.FindVikings(Matchers.AllVikingsInGridMatcher);
      var trolls = PausableSingleton<Stage>.Instance.Registry.FindTrolls(Matchers.AllTrollsInGridMatcher);
      foreach (Viking viking in vikings.Where(viking => viking.Grid.x <= vikingX && trolls.All(troll => troll.Grid.y != viking.Grid.y))) {
        return Mathf.FloorToInt(viking.Grid.y);
      }
      return -1;
    }

    protected static void ResumeGameplay() {
      PausableSingleton<Stage>.Instance.ResumeGameplay();
    }

    protected static void PauseGameplay() {
      PausableSingleton<Stage>.Instance.PauseGameplay();
    }

    protected static void KillAllVikings() {
      Stage.KillAllVikings();
    }

    protected void BlockInteractionArea() {
      Singleton<TutorialPanel>.Instance.BlockInteractionArea();
    }

    protected static Coroutine MovePrefabFromPositionToMojo(GameObject prefab, Vector2 position) {
      return Singleton<GameTutorial>.Instance.MovePrefabFromGridToMojo(prefab, position);
    }

    protected static Coroutine DragHandFromUnitSlotToGrid(string entityName, Vector2 grid) {
      return Singleton<GameTutorial>.Instance.DragHandFromTrollSlotToGrid(entityName, grid);
    }

    protected static Coroutine DragHandFromSpellSlotToGrid(string entityName, Vector2 grid) {
      return Singleton<GameTutorial>.Instance.DragHandFromSpellSlotToGrid(entityName, grid);
    }

    protected static Coroutine ShowTutorialAtUltimate(string entityName, bool force, bool arrow, TutorialFocusRule focus, bool tap, string textKey) {
      return Singleton<GameTutorial>.Instance.ShowTutorialAtUltimate(entityName, force, false, focus, true, textKey);
    }

    protected static void SetUltimateFree(string entityName, bool free) {
      Singleton<GameTutorial>.Instance.SetUltimateFree(entityName, free); 
    }

    protected static Coroutine ShowTutorialAtSpell(string entityName, bool force, bool arrow, TutorialFocusRule focus, bool tap, string textKey) {
      return Singleton<GameTutorial>.Instance.ShowTutorialAtSpell(entityName, force, arrow, focus, tap, textKey);
    }

    protected static Coroutine ShowTutorialAtUnit(string entityName, bool force, bool arrow, TutorialFocusRule focus, bool tap, string textKey) {
      return Singleton<GameTutorial>.Instance.ShowTutorialAtUnit(entityName, force, arrow, focus, tap, textKey);
    }

    public static Coroutine ShowTips(string textKey) {
      return Singleton<GameTutorial>.Instance.ShowTips(textKey);
    }

    protected static Coroutine ShowTutorialAtRecycleButton(bool force, bool arrow, TutorialFocusRule focus, bool tap, string textKey) {
      return Singleton<GameTutorial>.Instance.ShowTutorialAtRecycleButton(force, arrow, focus, tap, textKey);
    }

    protected static Coroutine ShowTutorialAtMojo(bool force, bool arrow, TutorialFocusRule focus, bool tap, string textKey = null) {
      return Singleton<GameTutorial>.Instance.ShowTutorialAtMojo(force, arrow, focus, tap, textKey);
    }

    /// <summary>
    /// When stopTime is true, the game is paused before the guide opens, and the rule also carries
    /// stopTime and closeOnClick. The helpers above pass false for both, so their guides leave play
    /// running.
    /// </summary>
    protected static Coroutine OpenGuide(string textKey, GuidePosition position = GuidePosition.TopLeft, bool closeOnClick = true, bool stopTime = true) {
      if (stopTime) {
        PausableSingleton<Pause>.Instance.StartPause();
      }
      return Singleton<Tutorials>.Instance.OpenGuide(new GuideRule(textKey, stopTime, closeOnClick) { Position = position });
    }

    protected static void CloseTips() {
      TutorialController.CloseTips();
    }

    protected static void CloseGuide() {
      Singleton<Tutorials>.Instance.CloseGuide();
    }

    protected static void HideHandDrag() {
      TutorialController.HideHandDrag();
    }

    protected static void HideHandTap() {
      TutorialController.HideHandTap();
    }

    protected static void HideArrow() {
      TutorialController.HideArrow();
    }

    protected static void HideFocus() {
      TutorialController.HideFocus();
    }

    protected static bool IsReady(string entityName) {
      return Singleton<GameTutorial>.Instance.IsReady(entityName);
    }

    protected static void SetMojoActive(bool active) {
      Singleton<GameTutorial>.Instance.SetMojoActive(active);
    }

    protected static void SetPauseButtonActive(bool active) {
      Singleton<GameTutorial>.Instance.SetPauseButtonActive(active);
    }

    protected static void SetRecycleButtonActive(bool active) {
      Singleton<GameTutorial>.Instance.SetRecycleButtonActive(active);
    }

    protected static void SetUnitButtonActive(string entityName, bool active) {
      Singleton<GameTutorial>.Instance.SetUnitButtonActive(entityName, active);
    }

    protected static void SetUltimateButtonActive(string entityName, bool active) {
      Singleton<GameTutorial>.Instance.SetUltimateButtonActive(entityName, active);
    }

    protected static void SetSpellButtonActive(string entityName, bool active) {
      Singleton<GameTutorial>.Instance.SetSpellButtonActive(entityName, active);
    }

    /// <summary>
    /// Loops once per frame until the fight ends. It shows the spell reminder whenever its timer
    /// allows and at least one spell is affordable and recharged. Casting a spell resets the timer
    /// through OnSpellCast, which is subscribed only while the loop runs.
    /// </summary>
    protected IEnumerator ShowDefendLaneWithSpellsTips() {
      useSpellsReminder.Initialize();
      Stage.SpellCast += OnSpellCast;
      while (PausableSingleton<Stage>.Instance.Fight) {
        useSpellsReminder.Timer += deltaTime;

        if (useSpellsReminder.CanPlay() && CanPlaceAnySpells()) {
          // After a tip, the loop closes the tips and waits for them to finish closing before the
          // timer counts again.
          yield return useSpellsReminder.ShowTips(tipsDuration, "TUTORIAL_USE_SPELLS");
          CloseTips();
          yield return WaitForTipsToClose();
        }
        yield return null;
      }
      Stage.SpellCast -= OnSpellCast;
    }

    private void OnSpellCast(UpgradeRule obj) {
      useSpellsReminder.Timer = 0;
    }

    /// <summary>
    /// True as soon as any spell in the army is both affordable now and fully recharged.
    /// </summary>
    bool CanPlaceAnySpells() {
      ArmyData army = Brimedor.Army.ArmyService.FindCurrentArmyData;

      var list = army.Spells;
      for (var i = 0; i < list.Count; i++) {
        string spellName = list[i];
        UpgradeRule rule = Singleton<SpellService>.Instance.UpgradeRule(spellName);
        bool canAfford = PausableSingleton<Stage>.Instance.CanAfford(rule);
        Progress progress = GameState.GetRechargeProgress(rule);
        if (canAfford && progress.Done) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// The unit version of the reminder loop. It checks the army's units and resets its timer
    /// whenever a unit is placed.
    /// </summary>
    protected IEnumerator ShowDefendLaneWithUnitTips() {
      useTrollsReminder.Initialize();
      Stage.UnitPlaced += OnUnitPlaced;
      while (PausableSingleton<Stage>.Instance.Fight) {
        useTrollsReminder.Timer += deltaTime;

        if (useTrollsReminder.CanPlay() && CanPlaceAnyUnits()) {
          yield return useTrollsReminder.ShowTips(tipsDuration, "TUTORIAL_USE_UNITS");
          CloseTips();
          yield return WaitForTipsToClose();
        }
        yield return null;
      }
      Stage.UnitPlaced -= OnUnitPlaced;
    }

    /// <summary>
    /// True as soon as any unit in the army is both affordable now and fully recharged.
    /// </summary>
    bool CanPlaceAnyUnits() {
      ArmyData army = Brimedor.Army.ArmyService.FindCurrentArmyData;

      var list = army.Units;
      for (var i = 0; i < list.Count; i++) {
        string troll = list[i];
        UpgradeRule rule = Singleton<UnitService>.Instance.UpgradeRule(troll);
        bool canAfford = PausableSingleton<Stage>.Instance.CanAfford(rule);
        Progress progress = GameState.GetRechargeProgress(rule);
        if (canAfford && progress.Done) {
          return true;
        }
      }
      return false;
    }

    private void OnUnitPlaced(string obj) {
      useTrollsReminder.Timer = 0;
    }
  }
}
