/*
 * At start, hides a map planet's lock sprite when that planet is already unlocked; otherwise the
 * lock stays visible.
 */
using UnityEngine;

public class PlanetMapSelect : MonoBehaviour
{
	public PlanetBase planet;
	
	public SpriteRenderer lockImage;
	
	void Start()
	{
		if (planet.IsPlanetUnlocked())
		{
			lockImage.gameObject.SetActive(false);
		}
	}
}
