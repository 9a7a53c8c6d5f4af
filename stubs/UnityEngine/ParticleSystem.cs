// Stand-in for UnityEngine.ParticleSystem (Unity is not on this machine): a simple particle holder. Emitted particles start
// at the system's origin (local space), fall with gravityModifier, age with the game clock (Time.time) and die at the end
// of their lifetime. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float remainingLifetime { get; set; }
			public float startLifetime { get; set; }
		}

		// The living particles and the playback are not serialized: a copy made by Instantiate starts empty and stopped.
		[NonSerialized] readonly List<Particle> m_Particles = new List<Particle>();
		[NonSerialized] float m_LastSync = float.NaN, m_PlayTime;
		[NonSerialized] bool m_Playing, m_Paused;
		[NonSerialized] System.Random m_Random = new System.Random();
		uint m_Seed;

		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; }
		public Color startColor { get; set; } = Color.white;
		public float gravityModifier { get; set; }
		public float time { get { Sync(); return m_PlayTime; } set { m_PlayTime = value; } }
		public uint randomSeed { get { return m_Seed; } set { m_Seed = value; m_Random = new System.Random((int)value); } }

		public bool isPlaying { get { Sync(); return m_Playing && !m_Paused; } }
		public bool isPaused => m_Paused;
		public int particleCount { get { Sync(); return m_Particles.Count; } }

		// Ages the particles to the game clock; a non-looping system stops emitting after its duration.
		void Sync()
		{
			float now = Time.time;
			float dt = float.IsNaN(m_LastSync) ? 0f : now - m_LastSync;
			m_LastSync = now;
			if (dt <= 0f || m_Paused) return;
			if (m_Playing)
			{
				m_PlayTime += dt;
				if (!loop && m_PlayTime >= duration) m_Playing = false;
			}
			Vector3 gravity = new Vector3(0f, -9.81f, 0f) * gravityModifier;
			for (int i = m_Particles.Count - 1; i >= 0; i--)
			{
				Particle p = m_Particles[i];
				p.remainingLifetime -= dt;
				if (p.remainingLifetime <= 0f) { m_Particles.RemoveAt(i); continue; }
				p.velocity += gravity * dt;
				p.position += p.velocity * dt;
				m_Particles[i] = p;
			}
		}

		IEnumerable<ParticleSystem> Systems(bool withChildren)
			=> withChildren && gameObject != null ? (IEnumerable<ParticleSystem>)GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.Sync();
				if (!ps.m_Playing) ps.m_PlayTime = 0f;
				ps.m_Playing = true;
				ps.m_Paused = false;
			}
		}

		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) { ps.Sync(); ps.m_Paused = true; } }

		// Stops emitting; the living particles play out their lifetime.
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) { ps.Sync(); ps.m_Playing = false; ps.m_Paused = false; }
		}

		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) { ps.Sync(); ps.m_Particles.Clear(); } }

		public bool IsAlive() => IsAlive(true);
		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.Sync();
				if (ps.m_Playing || ps.m_Particles.Count > 0) return true;
			}
			return false;
		}

		public void Emit(int count)
		{
			Sync();
			for (int i = 0; i < count; i++)
			{
				Vector3 dir = Vector3.up;
				if (startSpeed != 0f)
				{
					double z = m_Random.NextDouble() * 2 - 1, a = m_Random.NextDouble() * Math.PI * 2, r = Math.Sqrt(1 - z * z);
					dir = new Vector3((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r), (float)z);
				}
				m_Particles.Add(new Particle
				{
					position = Vector3.zero, velocity = dir * startSpeed, remainingLifetime = startLifetime, startLifetime = startLifetime,
				});
			}
		}

		public int GetParticles(Particle[] particles)
		{
			Sync();
			int n = Math.Min(particles.Length, m_Particles.Count);
			m_Particles.CopyTo(0, particles, 0, n);
			return n;
		}

		// Replaces the living particles with the first size entries; those with no lifetime left die.
		public void SetParticles(Particle[] particles, int size)
		{
			Sync();
			m_Particles.Clear();
			for (int i = 0; i < Math.Min(size, particles.Length); i++)
				if (particles[i].remainingLifetime > 0f) m_Particles.Add(particles[i]);
		}
	}
}
