/*
 * Pooled one-shot effect: enabling it plays the optional sound and every assigned particle system
 * and records the start time. LateUpdate returns it to the pool under Prefab once timer seconds
 * have passed.
 */
using System.Collections.Generic;
using Brimedor;
using UnityEngine;

public class HealParticle : BehaviourExt {
	[System.NonSerialized]
	private GameObject prefab;
	[SerializeField]
	private List<ParticleSystem> systems;

	[SerializeField, Audio]
	private string sound;

	[SerializeField]
	private float timer;

	private float playTime;

	/// <summary>
	/// Pool key; the spawner sets it, and Done puts the object back under it.
	/// </summary>
	public GameObject Prefab {
		get {
			return prefab;
		}
		set {
			prefab = value;
		}
	}

	public void OnEnable() {
		Play();
	}

	public void Play() {
		if (Sound.HasInstance() && !string.IsNullOrEmpty(sound)) {
			Sound.Instance.Play(sound);
		}
		PlayParticles();

		playTime = Time.time;
	}

	/// <summary>
	/// The effect goes back to the pool timer seconds after it last played.
	/// </summary>
	public void LateUpdate() {
		if (Time.time >= playTime + timer) {
			Done();
		}
	}

	private void Done() {
		playTime = 0;
		PoolService.Put(Prefab, GameObject);
	}

	public void PlayParticles() {
		for (int i = 0; i < systems.Count; i++) {
			var pSystem = systems[i];
			if (pSystem != null) {
				pSystem.Play(true);
			}
		}
	}
}
