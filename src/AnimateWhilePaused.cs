/*
 * Advances this object's Animator and ParticleSystem by wall-clock time taken from DateTime ticks,
 * so they keep moving while scaled game time is stopped. The static Started flag gates all
 * stepping, and ExitLoadingScreen resets the baseline tick.
 */
using System;

using UnityEngine;

public class AnimateWhilePaused: MonoBehaviour { 
    private Animator m_animator;
    private ParticleSystem m_particles;
	public static bool Started = true;

    void Awake() {
        m_animator = GetComponent<Animator>();
        m_particles = GetComponent<ParticleSystem>();
    }

    long m_previousTick;
    void Update() {
        // A zero tick means no baseline has been taken yet, so the first frame measures against
        // itself and steps by about zero.
        if (m_previousTick == 0)  {
            m_previousTick = DateTime.Now.Ticks;
        }

		if (Started)
		{
        long currentTick = DateTime.Now.Ticks;
		TimeSpan diff = new TimeSpan(currentTick - m_previousTick);

        float delta = (float)diff.TotalSeconds;

        if (SingletonBehaviour<GamePause>.instance != null) {
            if (SingletonBehaviour<GamePause>.instance.isPaused) {
                if (m_animator) {
                    m_animator.Update(delta);
                }
            }

            // Particles step every frame while the pause singleton exists, paused or not; the
            // animator steps only while the game is paused.
            if (m_particles) {
                m_particles.Simulate(delta, true, false);
            }
        }

        m_previousTick = DateTime.Now.Ticks;
		}
    }

    public void ExitLoadingScreen() {
        m_previousTick = DateTime.Now.Ticks;
    }
}
