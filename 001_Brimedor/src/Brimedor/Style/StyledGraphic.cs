#pragma warning disable 0649

using System;
using JetBrains.Annotations;

namespace Brimedor.Style
{
    using UnityEngine;
    using UnityEngine.Serialization;
    using UnityEngine.UI;
    using Object = UnityEngine.Object;

    /// <summary>
    /// Base for components that keep a UI Graphic styled. They register with StyleManager on Start
    /// and leave it when destroyed.
    /// </summary>
    public abstract class StyledGraphic<T> : BehaviourExt, IStyled where T : Graphic
    {
        [SerializeField]
        // used to be called text.
        [FormerlySerializedAs("text")]
        private T graphic;

        /// <summary>Optional Drop Shadow</summary>
        [SerializeField]
        private Shadow shadow;

        /// <summary>Optional outline</summary>
        [SerializeField]
        private Outline outline;

        public T Graphic
        {
            get
            {
                return graphic;
            }
            set
            {
                graphic = value;
            }
        }

        public Shadow Shadow
        {
            get
            {
                return shadow;
            }
            set
            {
                shadow = value;
            }
        }

        public Outline Outline
        {
            get
            {
                return outline;
            }
            set
            {
                outline = value;
            }
        }

        [UsedImplicitly]
        public void Start()
        {
            // Registers with StyleManager and applies the current style at once.
            StyleManager.AddOnStyleChangedEvent(this);
        }

        [UsedImplicitly]
        public void OnDestroy()
        {
            StyleManager.StyleChanged.RemoveListener(OnStyleChanged);
        }

        public abstract void OnStyleChanged();
    }
}
