// Stand-in for the Unity engine (UnityEngine.AudioClip, AudioSource, AudioListener): silent playback that keeps
// time in unscaled seconds (play, loop, pause, one-shots, the listener's pause); no sound is made.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
        public static float volume { get; set; } = 1f;
        /// <summary>For the driver's Reset (the core does not call it yet).</summary>
        internal static void Reset() { pause = false; volume = 1f; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }

        [NonSerialized] private bool m_playing, m_paused, m_started;
        [NonSerialized] private float m_time;
        [NonSerialized] private List<float> m_oneShots = new List<float>();

        bool Held { get { return AudioListener.pause && !ignoreListenerPause; } }
        public bool isPlaying { get { return !Held && !m_paused && (m_playing || m_oneShots.Count > 0); } }
        public float time { get { return m_time; } set { m_time = Math.Max(0f, value); } }

        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            m_playing = true;
            m_paused = false;
            m_time = 0f;
        }
        public void Stop() { m_playing = false; m_paused = false; m_time = 0f; m_oneShots.Clear(); }
        public void Pause() { m_paused = true; }
        public void UnPause() { m_paused = false; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        /// <summary>
        /// volumeScale is ignored, and a one-shot only counts down its clip's length until it ends;
        /// in Unity, volumeScale scales how loud that one-shot plays.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null && isActiveAndEnabled) m_oneShots.Add(clip.length);
        }

        internal override void EngineEnabledChanged(bool nowEnabled)
        {
            if (!nowEnabled) { Stop(); return; }
            if (m_started) return;
            m_started = true;
            if (playOnAwake) Play();
        }

        internal override bool HasEngineUpdate { get { return true; } }
        internal override void EngineUpdate(float deltaTime, float unscaledDeltaTime)
        {
            if (Held || m_paused) return;
            float dt = unscaledDeltaTime * Math.Abs(pitch);
            for (int i = m_oneShots.Count - 1; i >= 0; i--)
                if ((m_oneShots[i] -= dt) <= 0f) m_oneShots.RemoveAt(i);
            if (!m_playing) return;
            m_time += dt;
            float length = clip != null ? clip.length : 0f;
            if (m_time < length) return;
            if (loop && length > 0f) m_time %= length;
            else { m_playing = false; m_time = 0f; }
        }
    }
}
