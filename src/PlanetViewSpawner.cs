/*
 * Keeps one planet in view for level selection, along with its neighbours. SpawnPlanet first calls
 * DestroyLastPlanets, which marks the shown planet as leaving and destroys the old neighbours. It
 * then instantiates the planet at the given index under this object, together with the planets at
 * index+1 and index-1. OldIndex and firstPass carry state between calls, so that on a one-step
 * scroll the planet that was shown is reused as the neighbour on the side it came from rather than
 * spawned again.
 */
using UnityEngine;

/// <summary>
/// Planet view spawner.
/// </summary>
public class PlanetViewSpawner : MonoBehaviour
{
    public GameObject[] HolderPlanetPrefabs;
	public AudioClip LevelSelectMusic;

    GameObject _CurrentPlanet;

    GameObject planetAbove;
    GameObject planetBelow;

    GameObject planetLeavingView;

    int OldIndex = -1;

    bool firstPass = true;

    // Use this for initialization
    public void Start()
    {
        SoundManager.Instance.PlayMusic(LevelSelectMusic);
    }

    /// <summary>
    /// Spawns the planet.
    /// </summary>
    /// <param name="index">Index.</param>
    public void SpawnPlanet(int index)
    {
        // On the first call OldIndex equals index, so neither direction test holds and firstPass
        // alone makes both neighbours fresh.
        if (OldIndex == -1)
        {
            OldIndex = index;
        }

        DestroyLastPlanets();
        _CurrentPlanet = Instantiate(HolderPlanetPrefabs[index]);
        _CurrentPlanet.transform.parent = transform;
        _CurrentPlanet.transform.localPosition = HolderPlanetPrefabs[index].transform.position;

        // add planet above when scrolling to the next planet
        if (index <= (12 - 1))
        {
            // Moving up, for example from 3 to 4, spawns planet 5 fresh, while moving down reuses
            // the previously shown planet, which now sits at index+1.
            if (OldIndex < index || firstPass)
            {
                planetAbove = Instantiate(HolderPlanetPrefabs[index + 1]);
                planetAbove.transform.parent = transform;
                planetAbove.transform.localPosition = HolderPlanetPrefabs[index + 1].transform.position;

                planetAbove.GetComponentInChildren<PlanetBase>().SetupAnimationExit();
            }
            else
            {
                planetAbove = planetLeavingView;
            }
        }

        // add planet below when scrolling to the previous planet
        if (index >= 1)
        {
            if (OldIndex > index || firstPass)
            {
                planetBelow = Instantiate(HolderPlanetPrefabs[index - 1]);
                planetBelow.transform.parent = transform;
                planetBelow.transform.localPosition = HolderPlanetPrefabs[index - 1].transform.position;

                planetBelow.GetComponentInChildren<PlanetBase>().SetupAnimationExit();
            }
            else
            {
                planetBelow = planetLeavingView;
            }
        }
        firstPass = false;
        OldIndex = index;
    }

    /// <summary>
    /// Destroys the last planets.
    /// </summary>
    public void DestroyLastPlanets()
    {
        if (_CurrentPlanet != null)
        {
            planetLeavingView = _CurrentPlanet;
            planetLeavingView.GetComponentInChildren<PlanetBase>().SetupAnimationExit();
        }
        if (planetAbove != null)
            Destroy(planetAbove);
        if (planetBelow != null)
            Destroy(planetBelow);
    }
}
