using UnityEngine;

/// <summary>
/// An alien power on a block. It is copied onto the block from a BlockBehaviour template, then
/// OnActivated hands it the captured alien, whose Animator plays the power's states.
/// </summary>
public class BaseBlockEffect : MonoBehaviour
{
    protected Animator m_animator;
    protected int alienType;

    protected virtual void OnActivated(AlienPowerController power)
    {
        m_animator = power.GetComponent<Animator>();
        alienType = power.GetAlienType();
    }

    protected virtual void ActivatePowerup()
    {
        PlayAnimation("Activate");
    }

    /// <summary>
    /// Plays the state from its start, so a finished state can be seen to finish again.
    /// </summary>
    protected void PlayAnimation(string state)
    {
        if (m_animator != null)
        {
            m_animator.Play(state, 0, 0f);
        }
    }

    protected void SetAnimationBool(string name, bool value)
    {
        if (m_animator != null)
        {
            m_animator.SetBool(name, value);
        }
    }

    /// <summary>
    /// Plays the clip on this block's own source and returns the source, so it can be stopped.
    /// </summary>
    protected AudioSource PlaySoundEffect(AudioClip clip, float volume = 1f)
    {
        if (clip == null)
        {
            return null;
        }
        AudioSource source = GetComponent<AudioSource>();
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
        }
        source.clip = clip;
        SoundManager.Instance.PlaySoundOnce(source, volume);
        return source;
    }
}
