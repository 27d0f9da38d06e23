using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// <para>This class shows the name of the spells that are being cast when pressing the DebugCastButton.</para>
/// </summary>
public class DebugAbilityBar : BehaviourExt
{
    /// <summary>
    /// Ability from which the name is getting showed.
    /// </summary>
    [NonSerialized]
    private Ability ability;
    [SerializeField]
    /// <summary>
    /// The 3D object that gets activated when an ability is being cast while the debug mode is active.
    /// </summary>
    private GameObject content;
    [SerializeField]
    /// <summary>
    /// The text that shows the name of the spell that is being cast.
    /// </summary>
    private Text text;
    [SerializeField]
    /// <summary>
    /// Animation Curve containing de alpha curve of the spell name's text.
    /// </summary>
    private AnimationCurve alpha;
    /// <summary>
    /// The time in which the spell name text started to appear. e.g. When the ability was cast.
    /// </summary>
    private float startTime;

    /// <summary>
    /// <para>Sets and gets the ability that is being debuged.</para>
    /// </summary>
    public Ability Ability
    {
        private get
        {
            return this.ability;
        }
        set
        {
            this.ability = value;
        }
    }

    /// <summary>
    /// <para>Sets the alpha value of the text to 0 for not showing it untill a ability is being cast. Registers the OnCast event of Abilities.</para>
    /// </summary>
    public void OnEnable()
    {
        Color color = this.text.color;
        color.a = 0f;
        this.text.color = color;
        // Removing first avoids a double subscription; a new delegate from the same method still
        // matches the one added before.
        Ability.OnCast -= new Action<Ability>(this.AbilityOnCast);
        Ability.OnCast += new Action<Ability>(this.AbilityOnCast);
    }

    /// <summary>
    /// <para>Unregisters the OnCast event of Ability.</para>
    /// </summary>
    public void OnDisable()
    {
        Ability.OnCast -= new Action<Ability>(this.AbilityOnCast);
    }

    /// <summary>
    /// <para>Callback delegate for the On Cast Event. Shows the name of the ability when the unit casts it.</para>
    /// </summary>
    /// <param name="ability">The name of the ability to show on the bar.</param>
    private void AbilityOnCast(Ability ability)
    {
        if (!DebugSettings.Instance.AbilityBars)
        {
            return;
        }
        // Casts from other abilities are ignored, since OnCast fires for every ability.
        if (!(ability == this.Ability))
        {
            return;
        }
        this.text.text = ability.Rule.Name;
        this.startTime = UnityEngine.Time.time;
    }

    /// <summary>
    /// <para>Fades the alpha of the text of the Bar to visualize the duration.</para>
    /// </summary>
    [UsedImplicitly]
    private void Update()
    {
        // With no ability assigned the bar stays hidden, and nothing below runs.
        if (this.Ability == null)
        {
            this.content.SetActive(false);
            return;
        }
        Color color = this.text.color;
        // Time since the last cast drives the fade; the bar hides once the curve reaches zero.
        color.a = this.alpha.Evaluate(UnityEngine.Time.time - this.startTime);
        this.text.color = color;
        bool visible = DebugSettings.Instance.AbilityBars && color.a > 0f;
        this.content.SetActive(visible);
        if (!visible)
        {
            return;
        }
        // Position is only updated while visible, so the unit's status bar point is read only
        // then.
        base.Transform.position = this.Ability.Unit.StatusbarPoint.position;
    }
}
