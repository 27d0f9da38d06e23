/*
 * Keeps a UI Image and its optional Shadow and Outline matching an ImageStyleSetting asset.
 * OnStyleChanged runs when StyleManager raises its event or a different asset is assigned. Because
 * of ExecuteInEditMode, this also happens in the editor.
 */
#pragma warning disable 0649

using System;
using Brimedor.Style;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Brimedor.Style
{
    [ExecuteInEditMode]
    [AddComponentMenu("Brimedor/Styles/Styled Image")]
    public class StyledImage : StyledGraphic<Image>
    {
        [SerializeField]
        private ImageStyleSetting imageStyleSetting;

        public ImageStyleSetting ImageStyleSetting
        {
            get
            {
                return imageStyleSetting;
            }
            set
            {
                // Assigning the same asset again does nothing. A different asset is applied at
                // once.
                if (value != imageStyleSetting)
                {
                    imageStyleSetting = value;
                    OnStyleChanged();
                }
            }
        }

        public override void OnStyleChanged()
        {
            if (this.ImageStyleSetting == null)
            {
                Log.ErrorNullRef("GUI", "StyleSetting", this);
                return;
            }

            this.ImageStyleSetting.StyleImage(Graphic);
            
            // A Shadow or Outline is added only when it is missing and its setting is enabled.
            // This method never removes one, and an existing Shadow or Outline is restyled even
            // when its setting is disabled.
            if (!Shadow && this.ImageStyleSetting.ShadowSetting.Enabled)
            {
                Shadow = GameObject.AddComponent<Shadow>();
            }

            this.ImageStyleSetting.StyleShadow(Shadow);

            if (!Outline && this.ImageStyleSetting.OutlineSetting.Enabled)
            {
                Outline = GameObject.AddComponent<Outline>();
            }

            this.ImageStyleSetting.StyleOutline(Outline);
        }

    }
}
