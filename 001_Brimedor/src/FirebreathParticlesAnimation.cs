/*
 * Drives a particle fire breath. While the ability has targets, it reads the last target and
 * updates or stops the hit effect. In LateUpdate it kills particles whose X passes the cutoff x.
 * OnStopEffect stops emission on the systems and the hit effect, and the object is destroyed once
 * no system has live particles.
 */
using System;
using System.Linq;
using UnityEngine;


using Enumerable = System.Linq.Enumerable;

public class FirebreathParticlesAnimation : PausableBehaviour
{
	public ParticleSystem[] Systems;
	public GameObject Hit;
	
	private Ability ability;
	
    private GameObject hit;
	private bool terminated;

    [NonSerialized]
    private float x = float.PositiveInfinity;
	public FirebreathParticlesAnimation() 
    {
	}
	
    public override void Awake()
    {
        base.Awake();
    }

	protected override void PausableUpdate()
	{
        if(ability != null && ability.LastTargets!=null && ability.LastTargets.HasTarget)
		{
            var hasHit = false;
            // The cutoff is reset to no limit on each frame that has targets.
            x = float.PositiveInfinity;
            Unit last = ability.LastTargets.Units[ability.LastTargets.UnitCount -1];
            if(hasHit)
            {
                if(!hit)
                {
                    hit = PoolService.Instantiate(Hit) as GameObject;
                }
                var pos = new Vector3(x, last.Position.y);
                pos.z = transform.position.z;
                hit.transform.position=pos;
            }
            else
            {
                if(hit)
                {
                    // With no hit this frame, an existing hit effect is told to stop.
                    hit.BroadcastMessage("OnStopEffect");
                }
            }
        }
        

        if(terminated)
		{
			bool stop = true;
			for(int iSystem = 0; iSystem < Systems.Length; iSystem++)
			{
				// stop stays true only when every system has died, so the object is
				// destroyed once all systems have finished.
				stop &= !Systems[iSystem].IsAlive();
			}
			if(stop)
			{
                PoolService.Destroy(gameObject);
			}
		}

    }
	
	void LateUpdate ()
	{
		for(int iSystem = 0; iSystem < Systems.Length; iSystem++)
		{
			//manually remove particles that is more than X
			ParticleSystem system = Systems[iSystem];
			// Particles are copied out, edited and written back, because ParticleSystem exposes
			// them only by copy.
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[system.particleCount];
			system.GetParticles(particles);
			for(int iParticle = 0; iParticle < particles.Length; iParticle++)
			{
				ParticleSystem.Particle particle = particles[iParticle];
				if(particle.position.x > x)
				{
					// A negative remaining lifetime makes the system remove the particle.
					particle.lifetime = -1;
				}
				particles[iParticle] = particle;
			}
			system.SetParticles(particles, particles.Length);
		}
	}

    private void OnStopEffect()
    {
        // Repeated stop messages are ignored once terminated is set.
        if(terminated) return;
        terminated = true;
        for(int iSystem = 0; iSystem < Systems.Length; iSystem++)
        {
            // Stop(false) halts emission on this system alone and lets live particles finish. The
            // terminated check in PausableUpdate waits for them.
            Systems[iSystem].Stop(false);
        }
        if(hit)
        {
            hit.BroadcastMessage("OnStopEffect");
        }
    }

	public void SetAbility(Ability ability)
    {
        this.ability = ability;
    }
}
