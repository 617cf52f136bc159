/*
 * Carries the player from a finished level into the next scene, surviving the scene change.
 * TransitionEvents calls LoadNextLevel when the transition-in animation completes. The coroutine
 * records a newly unlocked power, removes the LevelScore, shows the loading screen, loads the
 * scene asynchronously and then plays TransitionOut. When TransitionOut ends, TransitionEvents
 * shows the power dialog and destroys this object.
 */
using System.Collections;
using UnityEngine;

public class TransitionController : MonoBehaviour
{
	public bool unlockedPower;

	public string nextScene = "Level Select Planet";
	public string unlockedPowerName = string.Empty;

	public void LoadNextLevel()
	{
		StartCoroutine(BeginTransition());
	}
	
	private void Start()
	{
		Debug.Log("DD");
		DontDestroyOnLoad(gameObject);
	}

	private IEnumerator BeginTransition()
	{
		if (LevelScore.instance.powerUnlocked != string.Empty)
		{
			string key = "power/" + LevelScore.instance.powerUnlocked;
			// The "power/<name>" flag makes each power reported only once; a power that is already
			// flagged leaves unlockedPower unchanged.
			if (PlayerPrefs.GetInt(key, 0) == 0)
			{
				PlayerPrefs.SetInt(key, 1);
				unlockedPower = true;
				unlockedPowerName = LevelScore.instance.powerUnlocked;
			}
		}

		var ls = FindObjectOfType<LevelScore>();
		
		if (ls != null)
		{
			Destroy(ls.gameObject);
		}

		// Destroy takes effect at the end of the frame, so waiting one frame ensures the
		// LevelScore is gone before loading.
		yield return null;

		Debug.Log(nextScene);

		// The next scene replaces the level (its teardown is a scene load); this object is kept so it
		// can play TransitionOut afterwards.
		NewLoadingScreen.Show();
		AsyncOperation nextLevel = Application.LoadLevelAsync(nextScene);

		Debug.Log("LOADING LEVEL " + nextScene);

		yield return nextLevel;

		Debug.Log("LOADED LEVEL");

		yield return null;


		// One frame after the load finishes, plays TransitionOut on this object's Animator.
		GetComponent<Animator>().Play("TransitionOut");
	}
}
