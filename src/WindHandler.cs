/*
 * Drives wind visuals and sound from an AreaEffector2D force, or for non-wind objects plays a
 * looping sound capped at OverrideVolume. In wind mode, Update starts the loop and particles when
 * the force rises above zero and stops the loop at zero. It scales the volume and background alpha
 * by the force over 1000. Particles stop when the force is below 500 and falling, which needs
 * EntireScreen, since only then is the previous force recorded and particles toggled.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindHandler : MonoBehaviour
{
    private AreaEffector2D _EffectorObject = null;
    private bool _WindIsAlreadyBlowing = false;
    private float _InitialWindSpeedValue = 0f;
    private float _SoundVolume = 0f;
    private float _OldVel = 0f;
    private bool _WindIsBlowing = false;

    public bool EntireScreen = false;
    public SpriteRenderer WindBackground = null;
    public AudioSource WindSound = null;
    public bool Wind = false;

    private List<ParticleSystem> _ListOfParticles = new List<ParticleSystem>();
    public float OverrideVolume = 1f;

    private void Start()
    {
        _WindIsBlowing = true;

        ParticleSystem[] particles = gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particle in particles)
        {
            _ListOfParticles.Add(particle);
        }

        if (Wind)
        {
            _EffectorObject = gameObject.GetComponent<AreaEffector2D>();
            _InitialWindSpeedValue = 1000f;
        }
        else
        {
            SoundManager.Instance.PlaySoundLoop(WindSound);
        }

        // The volume is set after the loop starts. In wind mode, UpdateSoundVolume overwrites it
        // each frame the force is positive.
        WindSound.volume = OverrideVolume;
    }

    private void Update()
    {
        if (Wind)
        {
            // The falling check compares against last frame's force, which is recorded at the end
            // of Update only when EntireScreen is set.
            if (_EffectorObject.forceMagnitude < 500f && _EffectorObject.forceMagnitude < _OldVel)
            {
                SetParticleSystem(false);
            }

            if (_EffectorObject.forceMagnitude > 0f)
            {
                UpdateSoundVolume();
                if (!_WindIsAlreadyBlowing)
                {
                    SetParticleSystem(true);
                    _WindIsAlreadyBlowing = true;
                    SoundManager.Instance.PlaySoundLoop(WindSound);
                }
            }
            else if (_WindIsAlreadyBlowing)
            {
                _WindIsAlreadyBlowing = false;
                SoundManager.Instance.StopSound(WindSound);
            }
        }
        else
        {
            UpdateGravSoundVolume();
        }

        if (EntireScreen && _EffectorObject != null)
        {
            _OldVel = _EffectorObject.forceMagnitude;
        }
    }

    private void SetParticleSystem(bool value)
    {
        if (!EntireScreen)
            return;

        _WindIsBlowing = value;
        foreach (ParticleSystem particle in _ListOfParticles)
        {
            particle.enableEmission = value;
        }
    }

    private void UpdateGravSoundVolume()
    {
        if (WindSound.volume > OverrideVolume)
        {
            WindSound.volume = OverrideVolume;
        }
    }

    private void UpdateSoundVolume()
    {
        // For example, a force of 500 gives 500 / 1000 = 0.5. That value becomes the background
        // alpha and, capped at OverrideVolume, the volume.
        float volume = _EffectorObject.forceMagnitude / _InitialWindSpeedValue;
        if (WindBackground != null)
        {
            WindBackground.color = new Color(255f, 255f, 255f, volume);
        }

        if (volume > OverrideVolume)
        {
            volume = OverrideVolume;
        }
        WindSound.volume = volume;
    }
}
