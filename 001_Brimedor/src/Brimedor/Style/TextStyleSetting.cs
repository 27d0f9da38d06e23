namespace Brimedor.Style
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Items used to style a text (or graphic) component.
    /// </summary>
    [Serializable]
    public class TextStyleSetting : GraphicStyleSetting
    {
        [SerializeField]
        private FontSetting fontSetting;

        public FontSetting FontSetting
        {
            get
            {
                return fontSetting;
            }
            set
            {
                fontSetting = value;
            }
        }

        ///<summary>
        /// Set all properties of the Text GameObject for the text setting
        /// </summary>
        public void StyleText(Text text)
        {
            text.font = this.FontSetting.Font;
            text.fontSize = this.FontSetting.Size;
            text.fontStyle = this.FontSetting.Style;
            text.color = this.FontSetting.Color;
        }
    }
}
