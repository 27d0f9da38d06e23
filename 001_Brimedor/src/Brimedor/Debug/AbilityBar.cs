/*
 * Debug label that follows a unit and briefly shows the name of its ability when it is cast.
 * OnEnable hides the text and subscribes to Ability.OnCast. The handler ignores other abilities
 * and restarts the fade clock. Update evaluates the alpha curve on the time since the last cast
 * and shows content only while the AbilityBars debug setting is on and alpha is above 0. While
 * shown, the bar follows the unit's status bar point.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Debug
{
    public class AbilityBar : BehaviourExt
    {
        Ability ability;

        [SerializeField]
        GameObject content;

        [SerializeField]
        Text text;

        [SerializeField]
        AnimationCurve alpha;

        float startTime;

        public Ability Ability
        {
            private get { return ability; }
            set { ability = value; }
        }

        [UsedImplicitly]
        public void OnEnable()
        {
            Color color = text.color;
            color.a = 0;
            text.color = color;

            // Removing before adding keeps a single subscription when the component is enabled
            // again.
            Ability.OnCast -= AbilityOnCast;
            Ability.OnCast += AbilityOnCast;
        }

        [UsedImplicitly]
        public void OnDisable()
        {
            Ability.OnCast -= AbilityOnCast;
        }

        void AbilityOnCast(Ability ability)
        {
            if (!DebugSettings.Instance.AbilityBars)
            {
                return;
            }
            if (ability != Ability)
            {
                return;
            }

            text.text = ability.Rule.Name;
            startTime = UnityEngine.Time.time;
        }

        [UsedImplicitly]
        void Update()
        {
            if (Ability == null)
            {
                content.SetActive(false);
                return;
            }

            Color color = text.color;
            // Example: if the curve is 1 at 0 and 0 at 2, the name stays visible for about two
            // seconds after each cast.
            color.a = alpha.Evaluate(UnityEngine.Time.time - startTime);
            text.color = color;

            bool show = DebugSettings.Instance.AbilityBars && color.a > 0;
            content.SetActive(show);

            if (!show)
            {
                return;
            }

            Transform.position = Ability.Unit.StatusbarPoint.position;
        }
    }
}
