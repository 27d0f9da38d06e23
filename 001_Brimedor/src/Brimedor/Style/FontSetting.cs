/*
 * Serializable font description (Font asset, point size, FontStyle and colour) that Unity stores
 * inline in the asset holding it; the style settings copy these values onto a Text. Warning 0649
 * is disabled because Unity serialization, not code, fills the private fields.
 */
#pragma warning disable 0649

using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Brimedor.Style
{
    [Serializable]
    public class FontSetting
    {
        [SerializeField]
        private Font font;

        [SerializeField]
        private int size;

        [SerializeField]
        private FontStyle style;

        /// <summary>
        /// Defaults to opaque white. The other fields start at their type defaults, for example
        /// Size 0.
        /// </summary>
        [SerializeField]
        private Color color = new Color(1f, 1f, 1f, 1f);

        public Font Font
        {
            get { return font; }
            set { font = value; }
        }

        public int Size
        {
            get { return size; }
            set { size = value; }
        }

        public FontStyle Style
        {
            get { return style; }
            set { style = value; }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }
    }
}
