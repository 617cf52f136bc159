using UnityEngine;

/// <summary>
/// Level prefab loader.
/// </summary>
public class LevelPrefabLoader : MonoBehaviour
{
    int _PlanetIndex;
    int _LevelIndex;

    public GameObject LevelPrefab;
    
    // Use this for initialization
    void Start()
    {
        if (gameObject.GetComponent<SpriteRenderer>() != null)
        {
            gameObject.GetComponent<SpriteRenderer>().enabled = false;
        }

        // determine level index
        if (gameObject.name.Length > 6)
        {
            // Name characters 5 and 6 form a 1-based level number. For example, "12" there gives
            // _LevelIndex 11. With a name of exactly 6 characters, character 5 alone is used, so
            // "3" gives 2.
            string sIndex = gameObject.name[5].ToString() + gameObject.name[6].ToString();
            _LevelIndex = int.Parse(sIndex) - 1;
        }
        else
            _LevelIndex = (int)gameObject.name[5] - (int)'0' - 1;

        // setup
        _PlanetIndex = gameObject.GetComponentInParent<PlanetBase>().index;

		// Instantiate the level prefab as a child of this object
        GameObject go = Instantiate(LevelPrefab, transform.position, Quaternion.identity) as GameObject;
        go.transform.parent = (transform);
        
        // m_level must be set before SetLevelStats is called.
        go.GetComponentInChildren<ButtonLoadLevel>().m_level = _LevelIndex;
        go.GetComponentInChildren<ButtonLoadLevel>().SetLevelStats();
    }
}
