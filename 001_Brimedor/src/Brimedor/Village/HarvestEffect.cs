/*
 * Moves the particles of a pooled particle system from wherever they spawned toward a resource
 * icon, then reports each arrival. Initialize sizes the particle buffers and switches the effect
 * on, and LateUpdate does the rest each frame. Each particle keeps its own motion for `delay`
 * seconds and is then placed along the path from its start point to the icon, following the
 * `position` curve. When particles die, each death plays the gain sound and calls EndEffect on
 * whichever manager the Village flag picks. When the system is no longer alive, the effect
 * switches itself off and returns to the pool under HarvestResource.Prefab.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Brimedor.Village
{
    public class HarvestEffect : BehaviourExt
    {
        [SerializeField] ParticleSystem particleSystem;
        [SerializeField] AnimationCurve position;
        [SerializeField] float delay;
        [System.NonSerialized] bool isActivated;
        [Audio, SerializeField] string gainSound;

        /// <summary>
        /// One entry per particle slot; a zero entry means that slot's start point has not been
        /// recorded yet.
        /// </summary>
        Vector3[] startPositions;
        ParticleSystem.Particle[] particles;
        /// <summary>
        /// Alive count from the previous frame, used to work out how many particles died since
        /// then.
        /// </summary>
        int previousNumParticlesAlive;

        public HarvestResource HarvestResource { get; set; }
        Vector3 TargetPosition {
            get {
                return HarvestResource.Icon.position;
            }
        }

        public bool Village { get; set; }

        public bool IsActivated {
            get { return isActivated; }
            private set { isActivated = value; }
        }

        public string GainSound {
            get { return gainSound; }
            set { gainSound = value; }
        }

        /// <summary>
        /// count sets both the particle limit and the buffer sizes, so GetParticles in LateUpdate
        /// can never return more entries than startPositions holds.
        /// </summary>
        public void Initialize(int count)
        {
            particleSystem.maxParticles = count;
            particles = new ParticleSystem.Particle[count];
            particleSystem.GetParticles(particles);
            startPositions = new Vector3[count];
            IsActivated = true;
        }

        [UsedImplicitly]
        public void LateUpdate()
        {
            if (!IsActivated) { return; }

            // get the particles, move them
            int numParticlesAlive = particleSystem.GetParticles(particles);
            for (int i = 0; i < numParticlesAlive; i++)
            {
                float lifetime = particles[i].startLifetime;
                // Age is the time elapsed since spawn, because remaining lifetime counts down from
                // startLifetime.
                float age =  Mathf.Abs(lifetime - particles[i].lifetime);
                if (age < delay) { continue; }

                if (startPositions[i] == Vector3.zero) { startPositions[i] = particles[i].position; }

                particles[i].velocity = Vector3.zero;
                // With delay 0.2 and lifetime 1.0, at age 0.6 the curve is evaluated at (0.6 -
                // 0.2) / 0.8 = 0.5.
                particles[i].position = Vector3.Lerp(startPositions[i], TargetPosition, position.Evaluate((age - delay) / (lifetime - delay)));
            }
            particleSystem.SetParticles(particles, numParticlesAlive);

            // check how many particles are destroyed this frame - each one gets a golf clap!
            if (numParticlesAlive < previousNumParticlesAlive)
            {
                int numParticlesDied = previousNumParticlesAlive - numParticlesAlive;
                // If 10 particles were alive last frame and 7 are alive now, the sound and
                // EndEffect run 3 times, which gives one icon effect per arrival.
                for (int i = 0; i < numParticlesDied; i++)
                {
                    Singleton<Sound>.Instance.Play(GainSound);
                    if (Village) {
                        Singleton<HarvestingEffectManager>.Instance.EndEffect(this);
                    }
                    else {
                        Singleton<MojoEffectManager>.Instance.EndEffect(this);
                    }
                }
            }

            previousNumParticlesAlive = numParticlesAlive;

            // if there are no particles left, reset and recycle
            if (!particleSystem.IsAlive())
            {
                previousNumParticlesAlive = 0;
                IsActivated = false;
                PoolService.Put(HarvestResource.Prefab, GameObject);
            }
        }
    }
}
