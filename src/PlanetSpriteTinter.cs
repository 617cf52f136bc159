/*
 * Shows all child objects when the planet is put in the foreground, and hides them all when it is
 * sent to the background.
 */
using UnityEngine;

public class PlanetSpriteTinter : MonoBehaviour
{
	private void OnPlanetSetForeground()
	{
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(true);
		}
	}
	
	private void OnPlanetSetBackground()
	{
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(false);
		}
	}
}
