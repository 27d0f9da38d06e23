/*
 * Property attribute carrying an asset path string; the parameterless constructor defaults it to
 * "Textures".
 */
using UnityEngine;

namespace Brimedor
{
    public class TextureNameField : PropertyAttribute
    {
        public string AssetPath { get; set; }

        public TextureNameField(string assetPath)
        {
            AssetPath = assetPath;
        }

        public TextureNameField() : this("Textures")
        {
        }
    }
}
