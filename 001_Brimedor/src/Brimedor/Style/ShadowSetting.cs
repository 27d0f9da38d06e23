/*
 * Serializable description of a shadow or outline: an on/off flag, a colour and an offset. The
 * style assets use it for both effects.
 */
#pragma warning disable 0649

using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Brimedor.Style
{
    [Serializable]
    public class ShadowSetting
    {
        /// <summary>
        /// FormerlySerializedAs lets values serialised under the name Required load into enabled.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("Required")]
        private bool enabled;

        /// <summary>
        /// The defaults are half-transparent black, offset one unit right and one unit down.
        /// </summary>
        [SerializeField]
        private Color color = new Color(0f, 0f, 0f, 0.5f);

        [SerializeField]
        private Vector2 distance = new Vector2(1f, -1f);

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public Vector2 Distance
        {
            get { return distance; }
            set { distance = value; }
        }
    }
}
