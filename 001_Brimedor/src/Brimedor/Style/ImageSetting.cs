/*
 * Serializable description of an Image's sprite, Image.Type, preserve-aspect flag and tint, held
 * inline by ImageStyleSetting. Warning 0649 is disabled because Unity fills the private fields
 * through serialization.
 */
#pragma warning disable 0649

using System;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;

namespace Brimedor.Style
{
    [Serializable]
    public class ImageSetting : object
    {
        public ImageSetting()
        {
        }
        
        [SerializeField]
        private Sprite sprite;

        [SerializeField]
        private Image.Type imageType;

        [SerializeField]
        private bool preserveAspect;

        /// <summary>
        /// Opaque white, so a sprite shows its own colours untinted.
        /// </summary>
        [SerializeField]
        private Color color = new Color(1f, 1f, 1f, 1f);

        public Sprite Sprite {
            get { return sprite; }
            set { sprite = value; }
        }

        public Color Color {
            get { return color; }
            set { color = value; }
        }

        public Image.Type ImageType {
            get { return imageType; }
            set { imageType = value; }
        }

        public bool PreserveAspect {
            get { return preserveAspect; }
            set { preserveAspect = value; }
        }
    }
}
