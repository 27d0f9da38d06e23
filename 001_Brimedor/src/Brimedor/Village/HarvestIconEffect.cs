/*
 * Plays a short particle burst at a resource icon and hands itself back to a manager once the
 * system's duration has passed. Setting IsActivated to true starts the timer at 0 and false sets
 * it to -1, which stops Update from counting. Awake reads the duration once, and Update adds frame
 * time until the duration is reached, then stops the system and calls EndEffect on the manager
 * picked by Village.
 */
using JetBrains.Annotations;
using UnityEngine;
namespace Brimedor.Village
{
    public class HarvestIconEffect : BehaviourExt
    {
        [SerializeField] GameObject prefab;
        [SerializeField] ParticleSystem system;
        float duration;
        [System.NonSerialized]
        bool isActivated;
        float timeStarted = -1;

        public GameObject Prefab { get { return prefab; } }
        public bool Village { get; set; }

        public bool IsActivated {
            get { return isActivated; }
            set {
                isActivated = value;
                timeStarted = value ? 0 : -1;
                system.Play();
            }
        }

        public override void Awake()
        {
            base.Awake();
            duration = system.duration;
        }

        [UsedImplicitly]
        public void Update()
        {
            if (!IsActivated) return;
            if (timeStarted < 0) return;

            timeStarted += Time.deltaTime;

            if (timeStarted >= duration) {
                system.Stop();

                if (Village) {
                    Singleton<HarvestingEffectManager>.Instance.EndEffect(this);
                }
                else {
                    Singleton<MojoEffectManager>.Instance.EndEffect(this);
                }
            }
        }
    }
}
