/*
 * Pulls every live particle of the attached system toward target each frame.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class particleAttractorLinear : MonoBehaviour
{
	ParticleSystem ps;
	ParticleSystem.Particle[] m_Particles;
	public Transform target;
	public float speed = 5f;
	int numParticlesAlive;

	void Start()
	{
		ps = GetComponent<ParticleSystem>();
	}

	void Update()
	{

		m_Particles = new ParticleSystem.Particle[ps.main.maxParticles];
		numParticlesAlive = ps.GetParticles(m_Particles);

		// This is a fraction, not a distance: at speed 5 and 60 fps each particle covers about 8%
		// of its remaining gap per frame, so the approach slows as particles near the target, and
		// above 1 LerpUnclamped overshoots.
		double step = speed * Time.deltaTime;

		for (int i = 0; i < numParticlesAlive; i++)
		{
			m_Particles[i].position = Vector3.LerpUnclamped(m_Particles[i].position, target.position, (float)step);
		}

		ps.SetParticles(m_Particles, numParticlesAlive);
	}
}
