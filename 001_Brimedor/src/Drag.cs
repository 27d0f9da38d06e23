/*
 * Drag-and-drop controller for the battlefield that holds at most one dragged item at a time: a
 * unit from an upgrade rule, a spell, or a special Ability, shown by a preview object fx that
 * follows the mouse. The Drag methods first release any previous preview, then take a new one from
 * PoolService or GameEffects. Each Update ends the drag when the grid state machine lacks the drag
 * flag, then moves and tints the preview by target validity. ClearDraggedObject returns fx to its
 * pool and resets every drag field.
 */
using JetBrains.Annotations;
using Brimedor.StateMachine;
using TrollsModel.Rules;
using UnityEngine;
using TargetingFlag = TrollsModel.Rules.TargetingFlag;

public class Drag : Singleton<Drag> {
    [SerializeField]
    private FSMDesc gridFSM;
    [SerializeField]
    private FlagDesc dragTrollFlag;

    private UnitRule unitRule;
    private SpellLevelRule draggedSpell;
    private UpgradeRule upgradeRule;
    private Ability draggedSpecialAbility;
    private GameObject fx;
    private AnimationState trollIdle;

    [SerializeField]
    private FieldInput backgroundPanel;

    public float TrollIdleTime {
        // Normalized time of the dragged unit's idle animation, or -1 when none was captured.
        get { return trollIdle ? trollIdle.normalizedTime : -1; }
    }

    public TargetingFlag DraggedAbilityVisualFlags {
        get {
            // Priority: the special ability's flags, then the dragged spell upgrade's current
            // level targeting, then draggedSpell's targeting, and DragSpell when none applies.
            if (draggedSpecialAbility != null) {
                return draggedSpecialAbility.VisualFlags;
            } 
            if (upgradeRule != null && upgradeRule.Type == UpgradeType.Spell) {
                SpellLevelRule spellRule = Brimedor.SpellService.GetCurrentSpellLevelRule(upgradeRule.UpgradedEntityName);
                if (spellRule != null && spellRule.Targeting != null) {
                    return spellRule.Targeting.VisualFlags;
                }
            }
            if(draggedSpell != null && draggedSpell.Targeting != null) {
                return draggedSpell.Targeting.VisualFlags;
            }

            return TargetingFlag.DragSpell;
        }
    }

    public void DragSpecialAbility(Ability specialAbility) {
        if(specialAbility == null) {
            Log.ErrorNullRef("Input.Drag", "specialAbility", this);
            return;
        }

        // Dragging the same ability again is a no-op, so the preview is not recreated on repeated
        // calls.
        if (draggedSpecialAbility != specialAbility) {
            ClearDraggedObject();
            draggedSpecialAbility = specialAbility;

            AbilityRule abilityRule = specialAbility.Rule;
            // On a missing rule the ability stays recorded but no preview is created.
            if (abilityRule == null) {
                Log.ErrorNullRef("Input.Drag", "abilityRule", this);
                return;
            }

            if (abilityRule.Targeting != null && abilityRule.Targeting.Fx != null) {
                GameObject visualPrefab = Brimedor.EffectRegistry.FindByName(abilityRule.Targeting.Fx.Visual);
                fx = PoolService.GetVisualEffect(visualPrefab, null, specialAbility.transform.position).GameObject;
                RenderUtils.SetDecolor(fx, 1.0f);

                // unitRule stays null so ClearDraggedObject hands this effect back to the visual
                // pool rather than the unit pool.
                unitRule = null;
            } else {
                // Without a targeting effect the ability's own unit is previewed, and unitRule is
                // set so it goes back to the unit pool.
                unitRule = specialAbility.Unit.UnitRule;
                UnitSettings unitSettings = PoolService.Get(unitRule);
                fx = unitSettings.GameObject;
            }
        }
    }

    public void DragSpell(UpgradeRule rule) {
        if (upgradeRule == rule) {
            return;
        }

        ClearDraggedObject();
        upgradeRule = rule;
        draggedSpell = Brimedor.SpellService.GetCurrentSpellLevelRule(rule.UpgradedEntityName);
        if(draggedSpell == null) {
            Log.Error("Input.Drag", ErrorCode.VOID_NOT_EXPECTED, rule + ".Prefab is empty, cannot add spell.", "SpellLevelRule");
            return;
        }

        FxRule fxRule = draggedSpell.Targeting.Fx;
        if(fxRule == null) {
            // Without an effect rule no preview exists, but DraggedSpell is set, so Update still
            // runs the spell path with a null fx.
            return;
        }

        fx = PausableSingleton<GameEffects>.Instance.CreateVisual(null, null, fxRule);
    }

    public void DragEntity(UpgradeRule rule) {
        if(rule.Type == UpgradeType.Unit) {
            DragTroll(rule);
        } else if(rule.Type == UpgradeType.Spell) {
            DragSpell(rule);
        } else {
            Log.Error("Input.Drag", ErrorCode.BAD_LOG_UID, rule + " cannot be dragged.", this);
        }
    }

    private void DragTroll(UpgradeRule rule) {
        if (upgradeRule == rule) {
            return;
        }

        ClearDraggedObject();
        upgradeRule = rule;
        unitRule = Brimedor.UnitService.GetRule(rule);
        if (unitRule != null) {
            // The unit spawns at the mouse's grid cell at front Z; UpdateTrollPosition then moves
            // it to the targeting position.
            Vector2 mouseOnGrid = Singleton<Layout>.Instance.MouseToGrid();
            Vector3 draggedObjectPosition = new Vector3(mouseOnGrid.x, mouseOnGrid.y, ZSorter.GetFrontZ());
            UnitSettings unitSettings = PoolService.Get(unitRule, null, draggedObjectPosition);
            unitSettings.MaterialEffect.SetValues(Color.white, 0, 1);
            fx = unitSettings.GameObject;
            trollIdle = AssetHelper.GetIdleState(fx);
            
            UpdateTrollPosition();
        } else {
            Log.Error("Input.Drag", ErrorCode.VOID_NOT_EXPECTED, rule + ".Prefab is empty, cannot add unit.", "UnitRule");
        } 
    }

    private void ClearDraggedObject() {
        // The pool is chosen by how fx was made: unitRule means a pooled unit, otherwise a
        // VisualEffect goes back to the visual pool and anything else is destroyed. unitRule is
        // therefore reset only after this.
        if (fx) {
            if (unitRule != null) {
                PoolService.Put(unitRule, fx.GetComponent<UnitSettings>());
            } else {
                VisualEffect visual = fx.GetComponent<VisualEffect>();
                if (visual != null) {
                    PoolService.PutVisual(visual);
                } else {
                    PoolService.Destroy(fx);
                }
            }
            fx = null;
        }
        trollIdle = null;
        upgradeRule = null;
        draggedSpecialAbility = null;
        DraggedSpell = null;
        unitRule = null;
    }

    public void StopDrag() {
        ClearDraggedObject();
    }

    [UsedImplicitly]
    private void Update() {
        if (fx != null || upgradeRule != null || draggedSpecialAbility != null) {
            // Leaving the drag state in the grid state machine ends the drag here, whoever changed
            // the state.
            if (!gridFSM.HasFlag(dragTrollFlag)) {
                ClearDraggedObject();
            }
        }

        if (GridHighlights.HasInstance()) {
            // Reset every frame and set again by UpdateDraggedTroll while the target is invalid,
            // so highlights are hidden only during those frames.
            GridHighlights.Instance.SuppressShowing = false;
        }

        // Special abilities and unit upgrades take the troll path; a spell takes the spell path
        // through DraggedSpell.
        if (draggedSpecialAbility != null || (upgradeRule != null && upgradeRule.Type == UpgradeType.Unit)) {
            UpdateDraggedTroll();
        } else if (DraggedSpell != null) {
            UpdateDraggedSpell();
        }
    }

    private void UpdateDraggedSpell() {
        bool validSpell = PausableSingleton<MainGuiConnect>.Instance.IsSpellValidAtPosition();

        TargetingFlag targetingFlag = DraggedSpell.Targeting.VisualFlags;
        Vector3 pos = MouseTargetingToWorld(targetingFlag);

        if (fx != null) {
            fx.transform.position = pos;
            // The spell preview always follows the mouse; decolor is 0 when the position is valid
            // and 1 when not.
            RenderUtils.SetDecolor(fx, validSpell ? 0 : 1);
        }
    }

    private void UpdateDraggedTroll() {
        bool validTarget = ValidTargetForTroll;

        TargetingFlag targetingFlag = draggedSpecialAbility != null ? draggedSpecialAbility.VisualFlags : TargetingFlag.DragTroll;
        Vector3 pos = MouseTargetingToWorld(targetingFlag);

        // Both branches keep the preview on the mouse's targeting position; an invalid target only
        // tints it red and suppresses grid highlights.
        if (validTarget) {
            if (fx != null) {
                fx.transform.position = pos;
                RenderUtils.SetColor(fx, Color.white);
                RenderUtils.SetDecolor(fx, 1);
            }
        } else {
            if (fx != null) {
                RenderUtils.SetColor(fx, Color.red);
                RenderUtils.SetDecolor(fx, 1);
            }
                
            UpdateTrollPosition();

            if (GridHighlights.HasInstance())
                GridHighlights.Instance.SuppressShowing = true;
        }

        RenderUtils.ToggleRenderers(fx, true);
    }

    private bool ValidTargetForTroll {
        get {
            // Checks run in order: mouse inside the layout, cell inside the stage, cell inside the
            // tutorial's interaction area, then the ability's own test or, for units, an
            // unreserved cell.
            if (!Singleton<Layout>.Instance.ContainsMouse()) {
                return false;
            }

            Vector2 gridPosition = Singleton<Layout>.Instance.MouseToGrid();

            if (!Stage.Instance.Contains(gridPosition)) {
                return false;
            }

            if (!TutorialPanel.Instance.InInteractionArea(gridPosition)) {
                return false;
            }

            if (draggedSpecialAbility) {
                return draggedSpecialAbility.IsValid(new AbilityArgs {Grid = gridPosition});
            }
            return !Stage.Instance.Registry.IsReserved(gridPosition);
        }
    }

    public SpellLevelRule DraggedSpell {
        get { return draggedSpell;}
        set { draggedSpell = value;}
    }

    private static Vector3 MouseTargetingToWorld(TargetingFlag flags) {
        Vector2 mouseInWorld = Singleton<Layout>.Instance.MouseToWorld();
        Vector2 mouseInGrid = Vector2Helper.ToGrid(mouseInWorld);
        // Starts from the mouse's world position with the front-layer Z of its grid row; each
        // matching flag then snaps coordinates to the grid, and a flag matches only when all of
        // its bits are set.
        Vector3 worldPosition = new Vector3(mouseInWorld.x, mouseInWorld.y, ZSorter.GetFrontLayerZ(mouseInGrid.y));

        if ((flags & TargetingFlag.HighlightColumn) == TargetingFlag.HighlightColumn) {
            worldPosition.x = mouseInGrid.x;
        }
        if ((flags & TargetingFlag.HighlightRow) == TargetingFlag.HighlightRow) {
            worldPosition.y = mouseInGrid.y;
        }
        // Checked after HighlightColumn, so LaneLock wins: a mouse over grid cell (3, 2) yields x
        // 0 and y 2.
        if ((flags & TargetingFlag.LaneLock) == TargetingFlag.LaneLock) {
            worldPosition.x = 0;
            worldPosition.y = mouseInGrid.y;
        }
        if ((flags & TargetingFlag.Front) == TargetingFlag.Front) {
            worldPosition.z = ZSorter.GetFrontZ();
        }
        return worldPosition;
    }


    private void UpdateTrollPosition() {
        TargetingFlag flags = draggedSpecialAbility != null ? draggedSpecialAbility.VisualFlags : TargetingFlag.DragTroll;
        if(fx != null) {
            fx.transform.position = MouseTargetingToWorld(flags);
        }
    }
}
