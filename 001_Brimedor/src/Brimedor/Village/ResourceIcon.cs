/*
 * Shows a resource icon that appears again some time after being harvested. Update calls Show
 * whenever Count is positive and timeBeforeOpen seconds have passed since the last Harvest. Show
 * schedules Play after a random delay of up to one second, and Play activates the content, plays
 * the "Open" animation and starts the particles. Harvest records the time and hides the icon.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Brimedor.Village
{
    public class ResourceIcon : BehaviourExt
    {
        [SerializeField]
        Animator animator;

        [SerializeField]
        GameObject content;

        [SerializeField]
        ParticleSystem particles;

        /// <summary>
        /// Starts at 0, so an icon with a positive Count first appears timeBeforeOpen seconds after
        /// the game starts.
        /// </summary>
        float timeHarvested;
        [SerializeField]
        float timeBeforeOpen = 10;

        public int Count { get; set; }

        public bool IsActive {
            get { return content.activeSelf; }
        }
        
        void Show()
        {
            // Skipped while the icon is visible or a Play is already pending, so calling Update
            // every frame schedules only one Play.
            if (!content.activeSelf && !IsInvoking("Play")) {
                Invoke("Play", Random.Range(0, 1f));
            }
        }

        [UsedImplicitly]
        void Play()
        {
            content.SetActive(true);

            animator.Play("Open");
            if (particles) { particles.Play(true); }
        }

        public void Hide()
        {
            if (content.activeSelf) {
                content.SetActive(false);
            }
            if (particles) { particles.Stop(true); }
        }

        public void Harvest()
        {
            timeHarvested = Time.time;

            Hide();
        }

        [UsedImplicitly]
        public void Update()
        {
            if (Count > 0 && Time.time > (timeHarvested + timeBeforeOpen)) {
                Show();
            }
        }
    }
}
