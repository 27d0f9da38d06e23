/*
 * Base ScriptableObject for descriptors, with a deactivation flag, an id string and a cached name.
 */
using UnityEngine;

[System.Serializable]
public class Desc : ScriptableObject
{
    public bool Deactivated;
    public string OpenGraphId;

    [System.NonSerialized]
    private string cachedName;

    /// <summary>
    /// The getter caches the object name on the first non-empty read; the setter updates both the
    /// cache and the object name.
    /// </summary>
    public string Name
    {
        get
        {
            if (string.IsNullOrEmpty(cachedName))
            {
                cachedName = base.name;
            }

            return cachedName;
        }
        set
        {
            cachedName = value;
            base.name = value;
        }
    }
}
