/*
 * Holds serialized references to one campaign chapter's background, spline path, overlays, effects
 * and the parent transform of its buttons, and exposes them read-only. SetActive shows or hides
 * the GameObject this component sits on. The class has no logic of its own beyond these getters
 * and that toggle.
 */
using UnityEngine;

/// <summary>
/// Contains references to associated path, background and overlays for this chapter
/// </summary>
namespace Brimedor.Campaign
{
    public class CampaignChapterLayout : BehaviourExt
    {
        [SerializeField]
        GameObject background;

        [SerializeField]
        RageSpline path;

        [SerializeField]
        GameObject overlays;
        
        [SerializeField]
        GameObject effects;

        [SerializeField]
        Transform buttons;

        #region properties
        public GameObject Backgrounds
        {
            get
            {
                return background;
            }
        }

        public RageSpline Path
        {
            get
            {
                return path;
            }
        }

        public GameObject Overlays
        {
            get
            {
                return overlays;
            }
        }

        public GameObject Effects
        {
            get
            {
                return effects;    
            }
        }

        public Transform Buttons 
        { 
            get
            {
                return buttons;
            } 
        }
        #endregion

        public void SetActive(bool b)
        {
            GameObject.SetActive(b);
        }
    }
}
