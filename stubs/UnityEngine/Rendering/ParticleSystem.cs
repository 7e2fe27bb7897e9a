// Part of the stand-in for the Unity engine: ParticleSystem simulates nothing; it keeps its
// settings, its play state and the particles handed to it with SetParticles.
using System;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public float lifetime { get; set; }
		}

		private Particle[] particles = new Particle[0];
		private bool playing;

		public float emissionRate { get; set; }
		public bool enableEmission { get; set; }
		public float time { get; set; }
		public float playbackSpeed { get; set; }

		public ParticleSystem()
		{
			enableEmission = true;
			playbackSpeed = 1f;
		}

		public int particleCount
		{
			get { return particles.Length; }
		}

		public bool isStopped
		{
			get { return !playing; }
		}

		public void Play()
		{
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}

		public int GetParticles(Particle[] buffer)
		{
			int count = Math.Min(buffer.Length, particles.Length);
			Array.Copy(particles, buffer, count);
			return count;
		}

		public void SetParticles(Particle[] buffer, int size)
		{
			particles = new Particle[size];
			Array.Copy(buffer, particles, size);
		}
	}
}
