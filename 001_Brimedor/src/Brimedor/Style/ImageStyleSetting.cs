/*
 * ScriptableObject asset that adds image settings to the shadow and outline settings inherited
 * from GraphicStyleSetting; StyledImage uses it to restyle an Image and its effects.
 */
#pragma warning disable 0649


namespace Brimedor.Style
{
    using UnityEngine;
    using UnityEngine.UI;

    public class ImageStyleSetting : GraphicStyleSetting
    {
        [SerializeField]
        private ImageSetting imageSetting;

        public ImageSetting ImageSetting
        {
            get { return imageSetting; }
            set { imageSetting = value; }
        }

        /// <summary>
        /// A null Sprite keeps the Image's current sprite, but the colour is always overwritten.
        /// Both image and ImageSetting must be non-null.
        /// </summary>
        public void StyleImage(Image image) 
        {
            // Dont reset sprite if not asked too.
            if (this.ImageSetting.Sprite != null)
                image.sprite = this.ImageSetting.Sprite;

            image.color = this.ImageSetting.Color;
        }
    }
}
