/*
 * ScriptableObject asset that combines font, shadow and outline settings, with methods that copy
 * them onto a UI Text and its Shadow and Outline components. Unlike TextStyleSetting, it does not
 * derive from GraphicStyleSetting and carries its own shadow and outline members.
 */
#pragma warning disable 0649

using System;

namespace Brimedor.Style
{
    using UnityEngine;
    using UnityEngine.UI;

    [Serializable]
    public class StyleSetting : ScriptableObject
    {
        [SerializeField]
        private FontSetting fontSetting;

        [SerializeField]
        private ShadowSetting shadowSetting;

        [SerializeField]
        private ShadowSetting outlineSetting;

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

        public ShadowSetting ShadowSetting
        {
            get
            {
                return shadowSetting;
            }
            set
            {
                shadowSetting = value;
            }
        }

        public ShadowSetting OutlineSetting 
        {
            get 
            { 
                return outlineSetting; 
            } 
            set 
            { 
                outlineSetting = value; 
            } 
        }

        ///<summary>
        /// Set all properties of the Text GameObject for the text setting
        /// </summary>
        public void StyleText(Text text)
        {
            // Each call overwrites all four Text properties, so a null Font or a size of 0 in the
            // asset is copied as well. FontSetting and text must be non-null.
            text.font = this.FontSetting.Font;
            text.fontSize = this.FontSetting.Size;
            text.fontStyle = this.FontSetting.Style;
            text.color = this.FontSetting.Color;
        }

        /// <summary>
        /// Style shadow effect
        /// </summary>
        public void StyleShadow(Shadow shadow)
        {
            // Unity's bool conversion treats null and destroyed components alike, so a missing
            // effect is skipped. Enabled is not read here; the caller decides whether the
            // component exists.
            if (!shadow) return;

            shadow.effectColor = this.ShadowSetting.Color;
            shadow.effectDistance = this.ShadowSetting.Distance;
        }

        /// <summary>
        /// Style outline effect
        /// </summary>
        public void StyleOutline(Outline outline)
        {
            if (!outline) return;

            // OutlineSetting must be non-null whenever an Outline is passed in.
            outline.effectColor = OutlineSetting.Color;
            outline.effectDistance = OutlineSetting.Distance;
        }
    }
}
