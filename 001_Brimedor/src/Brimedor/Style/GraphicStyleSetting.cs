#pragma warning disable 0649


namespace Brimedor.Style
{
    using UnityEngine;
    using UnityEngine.UI;

    // These setting can be serialized and saved, to be loaded and used within StyledText and StyledImage
    // The idea here is that we have settings for different widgets that can be loaded in, to be displayed.
    // This allows us to swap settings easily.
    public class GraphicStyleSetting : ScriptableObject
    {
        [SerializeField]
        private ShadowSetting shadowSetting;

        [SerializeField]
        private ShadowSetting outlineSetting;

        public ShadowSetting ShadowSetting
        {
            get { return shadowSetting; }
            set { shadowSetting = value; }
        }

        public ShadowSetting OutlineSetting
        {
            get { return outlineSetting; }
            set { outlineSetting = value; }
        }

        /// <summary>
        ///   <para>Style shadow effect.</para>
        /// </summary>
        public void StyleShadow(Shadow shadow) 
        {
            // A missing component is skipped. ShadowSetting itself must be assigned.
            if (!shadow) return;

            shadow.effectColor = ShadowSetting.Color;
            shadow.effectDistance = ShadowSetting.Distance;
        }

        /// <summary>
        /// Copies colour and distance only; the Enabled flag is acted on by the styled component.
        /// </summary>
        public void StyleOutline(Outline outline) 
        {
            if (!outline) return;

            outline.effectColor = OutlineSetting.Color;
            outline.effectDistance = OutlineSetting.Distance;
        }
    }
}
