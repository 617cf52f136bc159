/*
 * Plays a chosen AudioSource once through SoundManager at full volume, optionally as soon as Start
 * runs.
 */
using UnityEngine;

public class SingleAnimationSound : MonoBehaviour
{
	public AudioSource SoundToPlay;
	public bool PlayAtStart = false;

	public void Start()
	{
		if(PlayAtStart)
			PlaySound();
	}

	public void PlaySound()
	{
		SoundManager.Instance.PlaySoundOnce(SoundToPlay, 1f);
	}
}
