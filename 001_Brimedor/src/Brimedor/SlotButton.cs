/*
 * Drives one upgrade slot button: SlotButton shows its UpgradeRule as an icon and cost, copies
 * pointer, selection, affordability and recharge state into Animator parameters every frame, and
 * raises ClickEvent, PressEvent and ReleaseEvent for its owner. Affordability is cached and
 * refreshed when playFSM changes state or the stage's apparent mojo changes. Cooldown progress is
 * recomputed each Update so the finished effect fires once per recharge. Initialize must run after
 * Rule is set to refresh the icon and cost. The file also holds a sprite-name property attribute,
 * a string ValueLabel and a word-wrapping helper.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Brimedor.StateMachine;
using Brimedor.Style;
using Brimedor.UI;
using Brimedor.Village;
using Brimedor.Village.UI;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Assertions;
using Component = UnityEngine.Component;
using Debug = UnityEngine.Debug;
using Object = System.Object;
using Random = System.Random;

namespace Brimedor
{

    /// <summary>
    /// When ArmySelection is true the slot counts as affordable, never recharging and never
    /// selected, whatever its rule.
    /// </summary>
    public class SlotButton : BehaviourExt,
                                    IPointerEnterHandler,
                                    IPointerExitHandler,
                                    Army.IUpgradeRuleContainer
    {
        #region Events

        /// <summary>
        /// Raised from OnClick only while the component is enabled, active in the hierarchy and not
        /// recharging; the argument is this button.
        /// </summary>
        public Action<SlotButton> ClickEvent;
        /// <summary>
        /// Raised on pointer down only when the slot is also affordable and not recharging.
        /// </summary>
        public Action<SlotButton> PressEvent;
        /// <summary>
        /// Raised on pointer up while enabled and active, with no cost or recharge check, so it can
        /// fire even when PressEvent did not.
        /// </summary>
        public Action<SlotButton> ReleaseEvent;

        #endregion

        #region Inspector

        [SerializeField]
        private Mask mask;

        [SerializeField]
        private GameObject content;

        [SerializeField]
        private Animator animator;

        [SerializeField]
        private TutorialSlotButtonElement tutorialElement;

        [SerializeField]
        private FSMDesc playFSM;

        [SerializeField]
        private UpgradeType upgradeType;

        [SerializeField]
        private MegaImage image;

        [SerializeField]
        private Image cooldownImage;

        [SerializeField]
        private Sprite armySelectionEmpty;

        [SerializeField]
        private IntLabel costLabel;

        [SerializeField]
        private StyledText costStyle;

        #endregion
        
        #region Public
        
        public EntitySlotPanel Panel { get; set; }

        public UpgradeType UpgradeType
        {
            get { return upgradeType; }
            set { upgradeType = value; }
        }

        /// <summary>
        /// Null when there is no Rule or the rule names no upgraded entity; ContainsContent and the
        /// affordability cache both depend on this.
        /// </summary>
        public string EntityName
        {
            get
            {
                return Rule != null ? Rule.UpgradedEntityName : null;
            }
        }

        public UpgradeRule Rule
        {
            get { return rule; }
            set { rule = value; }
        }

        public int Index { get; set; }
        
        #endregion

        #region Propierties

        private bool ContainsContent
        {
            get { return EntityName != null; }
        }

        public bool ArmySelection { get; set; }

        public bool PrePlay { get; set; }
        public bool Ending { get; set; }
        public bool End { get; set; }
        #endregion

        #region fields

        [NonSerialized]
        private UpgradeRule rule;
        [NonSerialized]
        private bool started;
        /// <summary>
        /// Filled by CacheCanAfford and read through CanAffordCard, so Update and OnPress don't ask
        /// the stage every frame.
        /// </summary>
        [NonSerialized]
        private bool canAffordCardCache;

        #endregion

        #region cooldown

        [SerializeField]
        private List<Image> cooldowns;
        /// <summary>
        /// Last result of GetCooldownProgress, where 0 means ready; the next value is compared
        /// against it to find the frame a recharge completes.
        /// </summary>
        private float cachedCooldownProgress;

        private Progress RechargeProgress
        {
            get
            {
                // For army selection, an empty slot or when no stage exists, recharge is reported
                // as Progress.Full without asking GameState.
                return !ArmySelection && ContainsContent && Stage.HasInstance()
                    ? GameState.GetRechargeProgress(Rule)
                    : Progress.Full;
            }
        }

        public bool IsRecharging
        {
            // Uses the same guards as RechargeProgress; true only while GameState reports the
            // rule's recharge as not done.
            get { return !ArmySelection && ContainsContent && Stage.HasInstance() && !GameState.GetRechargeProgress(Rule).Done; }
        }

        #endregion

        #region lifetime

        [UsedImplicitly]
        protected void Start()
        {
            // The started flag gates Update, so no animator parameters are written before Start
            // has run.
            FSMService.AddStateChangedListener(PlayFSMOnStateChanged, playFSM);
            started = true;
            // Without a stage instance the mojo subscription is skipped, and the cache is then
            // only refreshed at Start and on state changes.
            if (Stage.HasInstance())
                Stage.Instance.Mojo.ApparentChanged += OnApparentMojoChanged;
            CacheCanAfford();
        }

        private void PlayFSMOnStateChanged(FSMDesc fsm, StateDesc stateDesc)
        {
            // Events whose fsm is not playFSM are ignored.
            if (fsm != playFSM)
                return;

            // Phase flags come from state names: Intro sets PrePlay, Ending sets Ending, and
            // Victory or Defeat set End; any other state clears all three.
            PrePlay = stateDesc.Name == "Intro";
            Ending = stateDesc.Name == "Ending";
            End = stateDesc.Name == "Victory" || stateDesc.Name == "Defeat";
            CacheCanAfford();
            // Passing false resyncs the cached cooldown on a phase change without firing the
            // finished trigger or its sound.
            CacheCooldown(false);
            UpdateMask();
        }

        private void OnApparentMojoChanged(int mojo, bool immediate)
        {
            CacheCanAfford();
        }

        private void CacheCanAfford()
        {
            // && binds tighter than ||, so army selection is always affordable; otherwise an
            // entity is required and the stage must report the rule as affordable.
            canAffordCardCache = ArmySelection || EntityName != null && Stage.Instance.CanAfford(Rule);
        }

        private bool IsSelected
        {
            get
            {
                // Selection is owned by the Panel, which records one SelectedButton.
                return !ArmySelection && ContainsContent && Panel != null && Panel.SelectedButton == this;
            }
        }

        private bool CanAfford()
        {
            return ArmySelection || ContainsContent && CanAffordCard;
        }

        [UsedImplicitly]
        public void Update()
        {
            if (!started)
                return;

            var selected = IsSelected;

            // The slot is Active only when it has content and outside the Intro, Ending, Victory
            // and Defeat states.
            animator.SetBool("Active", ContainsContent && !PrePlay && !Ending && !End);
            animator.SetBool("Selected", selected);
            animator.SetFloat("Cooldown", cachedCooldownProgress);
            // Pressed, Highlighted and Normal are mutually exclusive and all false while the slot
            // is selected, so Selected alone drives that look.
            animator.SetBool("Pressed", !selected && interactable && isPointerDown);
            animator.SetBool("Highlighted", !selected && interactable && isPointerInside && !isPointerDown);
            animator.SetBool("Normal", !selected && interactable && !isPointerDown && !isPointerInside);
            animator.SetBool("Disabled", !interactable);
            animator.SetBool("CanAfford", CanAfford());

            // UpdateState runs after the parameters are set, so the Cooldown parameter above
            // carries last frame's cached value.
            UpdateState();
        }

        private void UpdateState()
        {
            CacheCooldown(true);
            UpdateCooldown(cachedCooldownProgress);
        }

        private void CacheCooldown(bool playEffect)
        {
            var cooldownProgress = GetCooldownProgress(); //this value is only cached between updates to make sure we get one cooldown finished trigger stop

            // Fires only on the frame progress drops from positive to zero: a cached 0.1 followed
            // by 0 triggers once, and the next frame, 0 against 0, does not.
            if (playEffect && cooldownProgress <= 0 && cachedCooldownProgress > 0)
            {
                animator.SetTrigger("CooldownFinished");
                Sound.Instance.PlayOffCooldown(UpgradeType);
            }
            cachedCooldownProgress = cooldownProgress;
        }
        
        private void UpdateCooldown(float amount)
        {
            for (int i = 0; i < cooldowns.Count; i++)
            {
                var cd = cooldowns[i];
                if(cd != null && Mathf.Abs(cd.fillAmount - amount) > Mathf.Epsilon) //only apply diff
                    cd.fillAmount = amount;
            }
        }

        private void UpdateSpriteName()
        {
            var spriteName = string.Empty;

            if (Rule != null)
            {
                // Spell and Ultimate share the spell icon lookup; Building leaves the name empty,
                // and any other type throws.
                switch (Rule.Type)
                {
                    case UpgradeType.Spell:
                    case UpgradeType.Ultimate:
                        spriteName = SpellService.GetIconName(Rule);
                        break;
                    case UpgradeType.Unit:
                        spriteName = UnitService.GetIconName(Rule);
                        break;
                    case UpgradeType.Building:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // An empty name, from a missing rule or a Building, shows armySelectionEmpty; the
            // cooldown overlay always gets the same sprite as the main image.
            var sprite = !string.IsNullOrEmpty(spriteName) ? SlotIcon.Get(spriteName) : armySelectionEmpty;
            if (image != null)
                image.sprite = sprite;

            if (cooldownImage != null)
                cooldownImage.sprite = sprite;

            UpdateMask();
        }

        private void UpdateMask()
        {
            if (mask == null)
                return;

            // redundant line to redraw mask, hard, wasteful but effective way to update masks
            mask.enabled = false;
            mask.enabled = true;
        }

        private void UpdateLabel()
        {
            if (Rule == null)
            {
                UpdateCost(0);
                return;
            }

            // Cost comes from the service that matches the rule type; Buildings, other types and a
            // missing rule all show 0.
            switch (Rule.Type)
            {
                case UpgradeType.Spell:
                case UpgradeType.Ultimate:
                    UpdateCost(SpellService.GetCost(Rule));
                    break;
                case UpgradeType.Unit:
                    UpdateCost(UnitService.GetCost(Rule));
                    break;
                default:
                    UpdateCost(0);
                    break;
            }
        }

        private void UpdateCost(int cost)
        {
            if(costLabel != null)
                costLabel.Value = cost;
        }

    
        private float GetCooldownProgress()
        {
            var progress = RechargeProgress;
            // Turns the recharge percent into remaining fill: 0.25 done gives 0.75, while 1 or a
            // negative percent gives 0, meaning ready.
            if (progress.Percent >= 0 && progress.Percent < 1)
                return 1 - progress.Percent;

            return 0;
        }
        
        public bool CanAffordCard
        {
            get { return canAffordCardCache; }
        }

        /// <summary>
        /// Call this after assigning Rule, because the Rule setter does not refresh the icon or the
        /// cost.
        /// </summary>
        public void Initialize()
        {
            UpdateSpriteName();
            UpdateLabel();
        }

        public TutorialSlotButtonElement TutorialElement { get { return tutorialElement; } }

        public bool Free { get; set; }
        #endregion

        /// <summary>
        /// Pointer flags are written by the handlers below and read in Update for the Pressed,
        /// Highlighted and Normal parameters.
        /// </summary>
        private bool isPointerInside;
        private bool isPointerDown;
        private bool isPointerUp;
        /// <summary>
        /// Set when the pointer exits and cleared on the next press, so a click released after
        /// dragging off the button is dropped in OnPointerClick.
        /// </summary>
        private bool hasLeft;
        private bool interactable = true;

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            isPointerInside = true;
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            isPointerInside = false;
            hasLeft = true;
        }

        #region EventCallbacks

        public void OnPointerDown(BaseEventData eventData)
        {
            if (interactable)
            {
                // OnPress may decline to raise PressEvent, but the pointer flags below are updated
                // anyway.
                OnPress(true);
                hasLeft = false;
                isPointerDown = true;
                isPointerUp = false;
            }
        }
        public void OnPointerUp(BaseEventData eventData)
        {
            if (interactable)
            {
                OnPress(false);
                isPointerDown = false;
                isPointerUp = true;
            }
        }
        public void OnPointerClick(BaseEventData eventData)
        {
            if (interactable)
            {
                if (hasLeft)
                    return;

                OnClick();
            }
        }

        private void OnClick()
        {
            // Affordability is not checked here, only the enabled, active and recharge state.
            if (!enabled || !gameObject.activeInHierarchy)
                return;

            if (IsRecharging)
                return;

            if(ClickEvent != null)
                ClickEvent(this);
        }

        public void OnPress(bool isPressed)
        {
            if (!enabled || !gameObject.activeInHierarchy)
                return;

            if (isPressed)
            {
                // A press on an unaffordable or recharging slot raises nothing.
                if (IsRecharging || !CanAffordCard)
                    return;

                if(PressEvent != null)
                    PressEvent(this);
            }
            else
            {
                if (ReleaseEvent != null)
                    ReleaseEvent(this);
            }
        }
        #endregion

        public void SetActive(bool active)
        {
            animator.enabled = active; // must be disabled so it does not override content's setactive
            content.SetActive(active);
        }
    }
}

/// <summary>
/// Attribute carrying an atlas path for a sprite-name property; the parameterless constructor
/// supplies a default GUI atlas prefab path.
/// </summary>
public class SpriteNameField : PropertyAttribute
{
    public string AtlasPath { get; set; }

    public SpriteNameField(string atlasPath)
    {
        AtlasPath = atlasPath;
    }

    public SpriteNameField() : this("Assets/Prefabs/Atlas/GUIAtlas.prefab")
    {
    }
}

/// <summary>
/// Plain string label whose Start renders the serialized value once, so the text matches it before
/// any Value assignment.
/// </summary>
[Serializable]
public class StringLabel : ValueLabel<string>
{
    public void Start()
    {
        UpdateLayout();
    }

    public override void Reset()
    {
        base.Reset();
        Format = "{0}";
    }
}

public class StringUtil
{
    /// <summary>
    /// Each pass cuts s at the last space at or before index width, appends the part before that
    /// space plus a newline, and drops the space; for example "ab cd ef" with width 4 gives
    /// "ab\ncd\nef". When no such space exists the loop stops and the remaining text, however long,
    /// is appended unbroken.
    /// </summary>
    public static string LineBreak(string s, int width)
    {
        var stringBuilder = new System.Text.StringBuilder();

        while (s.Length > width)
        {
            int index = s.LastIndexOf(' ', width);
            if (index >= 0)
            {
                stringBuilder.Append(s.Substring(0, index) + "\n");
                s = s.Substring(index + 1, s.Length - (index + 1));
            }
            else
            {
                break;
            }
        }
        stringBuilder.Append(s);
        return stringBuilder.ToString();
    }
}
