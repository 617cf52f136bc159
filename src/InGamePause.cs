/*
 * Pauses all game sound when a pause starts and resumes it when the pause ends.
 */
using UnityEngine;

public class InGamePause : MonoBehaviour {

	public void StartPause()
	{
		SoundManager.Instance.PauseAllSound();
	}
	public void EndPause()
	{
		SoundManager.Instance.ResumeAllSound();
	}
}
