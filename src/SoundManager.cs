/*
 * Creates itself on first access to Instance as a GameObject kept across scene loads, and its
 * Awake adds three AudioSources: looping music, shared one-shot effects, and one that ignores the
 * listener pause. The methods that take a caller's AudioSource only guard against null and set
 * loop or volume before playing. Pausing sets the global AudioListener.pause, which halts every
 * source that does not ignore it.
 */
using UnityEngine;

/// <summary>
/// Plays the game's sounds and music. It makes itself on first use and lives across scene loads.
/// Sound is paused through AudioListener.pause; the "Indefinetly" calls play through that pause.
/// </summary>
public class SoundManager : MonoBehaviour
{
    static SoundManager s_instance;

    AudioSource m_music;
    AudioSource m_effects;
    AudioSource m_unpausable;

    public static SoundManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject manager = new GameObject("SoundManager");
                DontDestroyOnLoad(manager);
                // AddComponent runs Awake at once, so the three sources exist before Instance
                // returns.
                s_instance = manager.AddComponent<SoundManager>();
            }
            return s_instance;
        }
    }

    void Awake()
    {
        m_music = AddSource(true);
        m_effects = AddSource(false);
        m_unpausable = AddSource(false);
        m_unpausable.ignoreListenerPause = true;
    }

    AudioSource AddSource(bool loop)
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.loop = loop;
        return source;
    }

    public void PlaySoundOnce(AudioSource source, float volume)
    {
        if (source == null)
        {
            return;
        }
        // Loop is cleared because PlaySoundLoop may have turned it on for the same source.
        source.loop = false;
        source.volume = volume;
        source.Play();
    }

    public void PlaySoundClip(AudioClip clip, float volume)
    {
        if (clip != null)
        {
            // PlayOneShot lets clips overlap on the shared source without cutting off earlier
            // ones.
            m_effects.PlayOneShot(clip, volume);
        }
    }

    public void PlaySoundLoop(AudioSource source)
    {
        if (source == null)
        {
            return;
        }
        source.loop = true;
        source.Play();
    }

    public void StopSound(AudioSource source)
    {
        if (source != null)
        {
            source.Stop();
        }
    }

    public bool IsSoundPlaying(AudioSource source)
    {
        return source != null && source.isPlaying;
    }

    /// <summary>
    /// Switches the music track; the same track already playing is left running.
    /// </summary>
    public void PlayMusic(AudioClip music)
    {
        // The same clip, if stopped, is restarted from its beginning.
        if (m_music.clip == music && m_music.isPlaying)
        {
            return;
        }
        m_music.clip = music;
        m_music.Play();
    }

    public void PauseAllSound()
    {
        AudioListener.pause = true;
    }

    public void ResumeAllSound()
    {
        AudioListener.pause = false;
    }

    public void PlaySoundIndefinetly(AudioSource source)
    {
        if (source == null)
        {
            return;
        }
        // The flag stays set on the caller's source, so it keeps ignoring the pause after this
        // call too.
        source.ignoreListenerPause = true;
        source.Play();
    }

    public void PlaySoundIndefinetly(AudioClip clip)
    {
        if (clip != null)
        {
            m_unpausable.PlayOneShot(clip);
        }
    }
}
