/*
 * Plays an effect's particle systems and, if it has particles or meshes, polls once per second
 * until none of them are alive, then returns the effect to the pool or destroys it. realTime picks
 * whether polling waits in real or pausable time. isInPool lets the finish run once per Play.
 * OnDisable can finish the effect early when endWhenDisabled is set.
 */
using System.Collections;
using JetBrains.Annotations;
using Brimedor;
using UnityEngine;

public class VisualEffect : BaseVisualEffect
{
	private const float PollDelay = 1f;

	[Tooltip("Use real time since startup (true), or pausable time (false)")]
	[SerializeField]
	private bool realTime;

	[Tooltip("End coroutine when not active in hierarchy.")]
	[SerializeField]
	private bool endWhenDisabled;

	private bool isInPool;
	private bool isDestroying;

	/// <summary>
	/// Sets visual effect to its default/initial state,
	/// if this visual effect uses pooling. 
	/// (Calls base implementation)
	/// </summary>
	public override void Create()
	{
		base.Create();
		Play();

		// Without particles or meshes no polling starts, so the effect is finished only through
		// OnDisable or a direct DestroyEffect call.
		bool useCoroutine = (particleSystems != null && particleSystems.Length > 0)
			|| (effectMeshes != null && effectMeshes.Length > 0);

		if(useCoroutine)
			StartCoroutine(WaitUntilAllEffectsDead());
	}

	public void Play()
	{
		isInPool = false;
		int length = particleSystems.Length;
		for (int i = 0; i < length; i++)
		{
			ParticleSystem particle = particleSystems[i];
			if(null != particle)
				particle.Play(true);
		}
	}

	[UsedImplicitly]
	private void StopAnimation()
	{
		Stop();
	}

	/// <summary>
	/// Tells all animations to end at the next convenient time.
	/// (Doesn't stop emitting particles)
	/// </summary>
	public override void Stop()
	{
		// Meshes begin their fade-out here; the polling coroutine finishes the effect once they
		// stop reporting alive.
		base.Stop();

		int length = particleSystems.Length;
		for (int i = 0; i < length; i++)
		{
			ParticleSystem particle = particleSystems[i];
			if(null != particle)
				particle.Stop(true);
		}

		int meshs = effectMeshes.Length;
		for (int i = 0; i < meshs; i++)
		{
			VisualEffectMesh mesh = effectMeshes[i];
			if(null != mesh)
				mesh.Stop();
		}
	}

	private IEnumerator WaitUntilAllEffectsDead()
	{
		yield return null;

		bool alive = true;
		while (alive)
		{
			if(realTime)
				yield return new WaitForSecondsRealTime(PollDelay, null);
			else yield return new WaitForSecondsOrFunc(PollDelay, null);

			// The non-short-circuit | evaluates both checks; the loop ends only when neither a
			// particle system nor a mesh is alive.
			alive = ParticleSystemsAlive() | MeshesAlive();
		}

		FinishEffect();
	}

	private void FinishEffect()
	{
		if(isInPool)
			return;
		// Set before pooling or destroying, so a later OnDisable or coroutine end does nothing
		// until Play clears it.
		isInPool = true;

		if(Pooled)
			PoolEffect();
		else DestroyEffect();
	}

	private void PoolEffect()
	{
		// Without a prefab the effect is only logged, neither pooled nor destroyed.
		if(null == prefab)
		{
			Log.ErrorNullRef("VisualEffect", "prefab in " + this, this);
			return;
		}

		PoolService.PutVisual(this);
	}

	private bool ShouldEnd()
	{
		return endWhenDisabled && !GameObject.activeInHierarchy;
	}

	public void DestroyEffect()
	{
		if(isDestroying)
			return;
		isDestroying = true;

		Destroy(GameObject);
	}

	public void OnDisable()
	{
		if(endWhenDisabled)
			FinishEffect();
	}

	private bool ParticleSystemsAlive()
	{
		for (int i = 0; i < particleSystems.Length; i++)
		{
			if(particleSystems[i] && particleSystems[i].IsAlive())
				return true;
		}
		return false;
	}

	private bool MeshesAlive()
	{
		for (int i = 0; i < effectMeshes.Length; i++)
		{
			VisualEffectMesh visualEffectMesh = effectMeshes[i];
			if(visualEffectMesh && visualEffectMesh.IsAlive)
				return true;
		}
		return false;
	}
}
