// Stand-in for Unity's engine: ParticleSystem, a plain holder of its settings and of the particles given to it.
using System.Collections.Generic;

namespace UnityEngine
{
	// Nothing is emitted; particles set by SetParticles age with game time and die at the end of their lifetime.
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			public float lifetime;
			public float startLifetime;
		}

		[SerializeField] float m_Duration = 5f;
		[SerializeField] bool m_Loop = true;
		[SerializeField] int m_MaxParticles = 1000;
		[SerializeField] float m_StartSize = 1f;
		readonly List<Particle> m_Particles = new List<Particle>();
		bool m_Playing;
		float m_PlayTime, m_AgedAt;

		public float duration { get { return m_Duration; } }
		public int maxParticles { get { return m_MaxParticles; } set { m_MaxParticles = Mathf.Max(0, value); } }
		public float startSize { get { return m_StartSize; } set { m_StartSize = value; } }
		public bool isPlaying { get { return m_Playing && (m_Loop || Time.time - m_PlayTime < m_Duration); } }
		public int particleCount { get { Age(); return m_Particles.Count; } }

		public void Play(bool withChildren = true)
		{
			foreach (var system in Systems(withChildren))
			{
				if (!system.m_Playing) { system.m_Playing = true; system.m_PlayTime = Time.time; system.m_AgedAt = Time.time; }
			}
		}
		public void Stop(bool withChildren = true) { foreach (var system in Systems(withChildren)) system.m_Playing = false; }
		public void Clear(bool withChildren = true) { foreach (var system in Systems(withChildren)) system.m_Particles.Clear(); }
		public bool IsAlive(bool withChildren = true)
		{
			foreach (var system in Systems(withChildren))
				if (system.isPlaying || system.particleCount > 0)
					return true;
			return false;
		}

		// Leaves the systems paused at time t; restart clears them first.
		public void Simulate(float t, bool withChildren, bool restart = true)
		{
			foreach (var system in Systems(withChildren))
			{
				if (restart) { system.m_Particles.Clear(); system.m_PlayTime = Time.time; }
				// Particles already held are not moved or aged by t here, because the age clock is
				// reset to now. Unity simulates them forward over t.
				system.m_PlayTime -= t;
				system.m_AgedAt = Time.time;
				system.m_Playing = false;
			}
		}

		public int GetParticles(Particle[] particles)
		{
			Age();
			int count = Mathf.Min(particles.Length, m_Particles.Count);
			m_Particles.CopyTo(0, particles, 0, count);
			return count;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			m_Particles.Clear();
			for (int i = 0; i < size && m_Particles.Count < m_MaxParticles; i++)
				if (particles[i].lifetime > 0f)
					m_Particles.Add(particles[i]);
			m_AgedAt = Time.time;
		}

		void Age()
		{
			float dt = Time.time - m_AgedAt;
			m_AgedAt = Time.time;
			if (dt <= 0f)
				return;
			for (int i = m_Particles.Count - 1; i >= 0; i--)
			{
				Particle p = m_Particles[i];
				p.lifetime -= dt;
				p.position += p.velocity * dt;
				if (p.lifetime > 0f) m_Particles[i] = p;
				else m_Particles.RemoveAt(i);
			}
		}

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}
	}
}
