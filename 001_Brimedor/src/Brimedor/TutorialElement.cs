/*
 * Tutorial anchor component holding four Transforms for arrow, focus, tap and text points, each
 * editable in the inspector or through its property.
 */
using Brimedor.Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor
{
    public class TutorialElement : BehaviourExt
    {
        #region Inspector
        [SerializeField]
        private Transform arrowPoint;
        [SerializeField]
        private Transform focusPoint;
        [SerializeField]
        private Transform tapPoint;
        [SerializeField]
        private Transform textPoint;
        #endregion

        #region Property
        public Transform ArrowPoint { get { return arrowPoint; } set { arrowPoint = value; } }
        public Transform FocusPoint { get { return focusPoint; } set { focusPoint = value; } }
        public Transform TapPoint { get { return tapPoint; } set { tapPoint = value; } }
        public Transform TextPoint { get { return textPoint; } set { textPoint = value; } }
        #endregion

        #region Lifetime
        public override void Awake()
        {
            base.Awake();

            // Unassigned anchors fall back to the inherited Transform, so none is null after
            // Awake; registration comes last so TutorialController receives filled anchors.
            if (ArrowPoint == null)
                ArrowPoint = Transform;
            if (FocusPoint == null)
                FocusPoint = Transform;
            if (TapPoint == null)
                TapPoint = Transform;
            if (TextPoint == null)
                TextPoint = Transform;

            TutorialController.AddTutorialElement(this);
        }
        #endregion
    }
}
