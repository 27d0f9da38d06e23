/*
 * Serializable pair of a name and a sprite, editable in the Unity inspector, with properties that
 * read and write the two serialized fields.
 */
using UnityEngine;

namespace Brimedor
{
    [System.Serializable]
    public class NamedSprite
    {
        [SerializeField]
        string name;

        [SerializeField]
        Sprite sprite;

        public NamedSprite(string name, Sprite texture)
        {
            Name = name;
            Sprite = texture;
        }

        public string Name {
            get { return name; }
            set { name = value; }
        }

        public Sprite Sprite {
            get { return sprite; }
            set { sprite = value; }
        }
    }
}
