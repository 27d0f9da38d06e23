/*
 * Keeps a UI Text and its optional Shadow and Outline matching a TextStyleSetting asset. When
 * StyleManager raises its event or another asset is assigned, OnStyleChanged applies the font
 * settings and then adds, restyles or removes each effect so it matches its setting's Enabled
 * flag. Because of ExecuteInEditMode this also runs in the editor, which is why removal chooses
 * between Destroy and DestroyImmediate.
 */
#pragma warning disable 0649

using System;
using Brimedor.Style;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Brimedor.Style
{
    [AddComponentMenu("Brimedor/Styles/Styled Text")]
    [ExecuteInEditMode]
    public class StyledText : StyledGraphic<Text>
    {
        /// <summary>
        /// FormerlySerializedAs lets data saved under the name styleSetting load into this field.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("styleSetting")]
        private TextStyleSetting textStyleSetting;

        public TextStyleSetting TextStyleSetting
        {
            get
            {
                return textStyleSetting;
            }
            set
            {
                // Assigning the same asset again does nothing. A different asset is applied at
                // once.
                if (value != textStyleSetting)
                {
                    textStyleSetting = value;
                    OnStyleChanged();
                }
            }
        }

        public override void OnStyleChanged()
        {
            if (this.TextStyleSetting == null)
            {
                Log.ErrorNullRef("GUI", "StyleSetting", this);
                return;
            }

            this.TextStyleSetting.StyleText(Graphic);

            UpdateShadow();
            UpdateOutline();
        }

        private void UpdateShadow()
        {
            if (!Shadow)
            {
                var shadow = GameObject.GetComponent<Shadow>();
                if (shadow != null)
                {
                    // Outline derives from Shadow, so GetComponent<Shadow> can return an Outline.
                    // If an object has only an Outline, that Outline is rejected here, and a
                    // separate Shadow is added when shadows are enabled.
                    if (!(shadow is Outline))
                    {
                        Shadow = shadow;
                    }
                }
            }

            // Makes the component's presence match the Enabled flag. After a removal, StyleShadow
            // receives null and returns without doing anything.
            if (!Shadow && this.TextStyleSetting.ShadowSetting.Enabled)
            {
                Shadow = GameObject.AddComponent<Shadow>();
            }
            else if (Shadow && !this.TextStyleSetting.ShadowSetting.Enabled)
            {
                DestroyComponent(Shadow);
                Shadow = null;
            }

            this.TextStyleSetting.StyleShadow(Shadow);
        }

        private void UpdateOutline()
        {
            // Adopts an Outline already on the object before deciding whether to add or remove
            // one, so no duplicate is created.
            if (!Outline)
            {
                Outline = GameObject.GetComponent<Outline>();
            }

            if (!Outline && this.TextStyleSetting.OutlineSetting.Enabled)
            {
                Outline = GameObject.AddComponent<Outline>();
            }
            else if (Outline && !this.TextStyleSetting.OutlineSetting.Enabled)
            {
                DestroyComponent(Outline);
                Outline = null;
            }

            this.TextStyleSetting.StyleOutline(Outline);
        }

        private void DestroyComponent(Component c)
        {
            // Destroy defers removal to the end of the frame during play. In edit mode only
            // DestroyImmediate takes effect, and false keeps it from destroying assets.
            if (Application.isPlaying)
            {
                Destroy(c);
            }
            else if (Application.isEditor)
            {
                DestroyImmediate(c, false);
            }
        }
    }
}
