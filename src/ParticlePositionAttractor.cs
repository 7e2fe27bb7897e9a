/*
 * Each frame pulls this particle system's particles toward Target as their remaining lifetime runs
 * out.
 */
using UnityEngine;

public class ParticlePositionAttractor : MonoBehaviour
{
	public GameObject Target;

	void Update()
	{
		ParticleSystem ps = GetComponent<ParticleSystem>();
		if(ps && ps.particleCount != 0)
		{
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ps.particleCount];

			int sampled = ps.GetParticles( particles );

			for(int i = 0, cnt = sampled; i < cnt; ++i)
			{
				if(Target != null)
				{
					// Lerp clamps t to 0..1, so a particle with 0.8 s or more left keeps its
					// place; at 0.3 s it sits halfway to Target's offset from this transform, and
					// at 0 it is 80% of the way.
					particles[i].position = Vector3.Lerp( Target.transform.position - transform.position, particles[i].position, particles[i].lifetime + 0.2f );
				}
			}

			ps.SetParticles( particles, sampled );
		}
	}
}
