/*
 * Maps a ground name to its footstep audio entry. "Fire" ground uses the Lava sound, and any
 * unknown name falls back to Forest.
 */
using System;
using Brimedor;
using UnityEngine;

[Serializable]
public class FootstepDesc : Desc
{
    [Audio]
    public string Forest;
    [Audio]
    public string Frost;
    [Audio]
    public string Lava;

    public string FindAudioItem(string ground)
    {
        switch (ground)
        {
            case "Forest" :     return this.Forest;
            case "Frost"  :     return this.Frost;
            case "Fire"   :     return this.Lava;
            default       :     return this.Forest;
        }
    }
}
