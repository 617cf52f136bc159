/*
 * When accepted, deletes the saved stars and score for every level that has a ButtonLoadLevel in
 * the open scene. It then reloads the scene so its counters reread the cleared values.
 */
using UnityEngine;

public class ResetStats : MonoBehaviour
{
	protected virtual void OnButtonAccepted()
	{
		var loadingMenus = FindObjectsOfType<ButtonLoadLevel>();
		
		foreach (var load in loadingMenus)
		{
			var scene = load.Scene;
			
			// Keys follow "profile/<scene>/stars" and "profile/<scene>/score". Levels without a
			// button in this scene keep their data.
			var keys = new string[]
			{
				"profile/" + scene + "/stars",
				"profile/" + scene + "/score",
			};
			
			foreach (var key in keys)
			{
				if (PlayerPrefs.HasKey(key))
				{
					PlayerPrefs.DeleteKey(key);
				}
			}
		}
		
		Application.LoadLevel(Application.loadedLevelName);
	}
}
