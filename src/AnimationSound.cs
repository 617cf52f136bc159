/*
 * Exposes parameterless methods that start or stop this object's audio sources through the shared
 * SoundManager instance.
 */
using UnityEngine;

public class AnimationSound : MonoBehaviour
{
  public AudioSource WaterShake;
  public AudioSource LiftOff;
  public AudioSource Yelp;

  public void PlayWaterShake()
  {
    // Loops until StopWaterShake is called with the same source.
    SoundManager.Instance.PlaySoundLoop(WaterShake);
  }

  public void StopWaterShake()
  {
    SoundManager.Instance.StopSound(WaterShake);
  }

  public void PlayLiftOff()
  {
    SoundManager.Instance.PlaySoundOnce(LiftOff, 1f);
  }

  // Unused Yelp
  public void PlayYelp()
  {
  }
}
