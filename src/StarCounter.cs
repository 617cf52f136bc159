/*
 * Shows the star sprite for the active game mode, plus a progress count for the parent planet in a
 * child TextMesh. Start records the mode and calls Reset, and Update calls Reset again whenever
 * GameMode.Active changes, so the display follows mode switches. Outside TIME mode it sums the
 * saved stars, out of three per level. In TIME mode it counts the levels that have a recorded
 * time.
 */
using System;
using UnityEngine;

public class StarCounter : MonoBehaviour
{
	public SpriteRenderer StarImage;
	public Sprite NormalStar;
	public Sprite RainbowStar;
	public Sprite TrophyStar;
	private GameMode.GameType _LocalState;

	private void Start()
	{
		_LocalState = GameMode.Active;
		Reset();
	}

	public void Reset()
	{
		// Each known mode gets its own sprite, and each one puts the star at local x -28, keeping
		// y and z.
		if (GameMode.Active == GameMode.GameType.NAVIGATE)
		{
			StarImage.sprite = NormalStar;
			StarImage.transform.localPosition = new Vector3(-28f, StarImage.transform.localPosition.y, StarImage.transform.localPosition.z);
		}
		else if (GameMode.Active == GameMode.GameType.SLOTS)
		{
			StarImage.sprite = RainbowStar;
			StarImage.transform.localPosition = new Vector3(-28f, StarImage.transform.localPosition.y, StarImage.transform.localPosition.z);
		}
		else if (GameMode.Active == GameMode.GameType.TIME)
		{
			StarImage.sprite = TrophyStar;
			StarImage.transform.localPosition = new Vector3(-28f, StarImage.transform.localPosition.y, StarImage.transform.localPosition.z);
		}

		try
		{
			PlanetBase planet = gameObject.GetComponentInParent<PlanetBase>();
			TextMesh text = gameObject.GetComponentInChildren<TextMesh>();

			if (GameMode.Active != GameMode.GameType.TIME)
			{
				int planetStars = 0;
				
				for (int i = 0; i < planet.levels.Count; ++i)
				{
					planetStars += SaveManager.GetStars(planet.index, i);
				}
				
				// For example, stars of 3, 2, 0 and 1 over four levels show "6/12".
				text.text =  planetStars.ToString() + "/" + (planet.levels.Count * 3).ToString();
				
			}
			else
			{
				int planetTrophies = 0;
				
				for (int i = 0; i < planet.levels.Count; ++i)
				{
					// Any positive saved time counts as one trophy: times of 12, 0, 8 and 0 over
					// four levels show "2/4".
					if (SaveManager.GetTime(planet.index, i) > 0)
					{
						planetTrophies++;
					}
				}
				
				text.text =  planetTrophies.ToString() + "/" + planet.levels.Count.ToString();
				
			}
		}
		catch (Exception e)
		{
			// A missing PlanetBase parent or TextMesh child throws above. The message is only
			// logged, and the text is left as it was.
			Debug.Log(e.Message);
		}
	}

	private void Update()
	{
		if (_LocalState != GameMode.Active)
		{
			_LocalState = GameMode.Active;
			Reset();
		}
	}
}
