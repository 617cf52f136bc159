/*
 * Destroys objects that enter this trigger, spawning a break effect for bottles. The checks run in
 * order: an alien power object breaks with the fizzie effect, a bullet is removed by zones other
 * than the top one, other trigger colliders are ignored, and a block body breaks with the plain
 * effect. _isDone turns the zone off: success disables every zone, failure only the top one.
 */
using UnityEngine;

public class KillZone : MonoBehaviour
{
    public GameObject BottleBreakPrefab;
    public GameObject BottleBreakWithFizziePrefab;
    AudioSource _BottleCrackNoise;     // The sound of bottle crack when it goes past the dock
    bool _isDone = false;
    public bool topKillzone = false;

    void Start()
    {
        _BottleCrackNoise = gameObject.GetComponent<AudioSource>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (_isDone)
            return;

        if (other.GetComponentInChildren<AlienPowerController>())
        {
            Instantiate(BottleBreakWithFizziePrefab, other.transform.position, Quaternion.identity);
            Destroy(other.gameObject);
            SoundManager.Instance.PlaySoundOnce(_BottleCrackNoise, 1.0f);
        }
        else if (other.tag == "Bullet" && !topKillzone)
        {
            Destroy(other.gameObject);
        }
        else
        {
            // Trigger colliders reaching this branch are left alone, so only solid bodies are
            // broken.
            if (other.isTrigger)
            {
                return;
            }
            // With no BottleBreakPrefab set, blocks pass through this zone untouched.
            if (BottleBreakPrefab != null && other.GetComponentInChildren<BlockBody>())
            {
                Instantiate(BottleBreakPrefab, other.transform.position, Quaternion.identity);
                Destroy(other.gameObject);
                SoundManager.Instance.PlaySoundOnce(_BottleCrackNoise, 1.0f);
            }
        }
    }

    public void OnLevelSuccess()
    {
        _isDone = true;
    }
    
    public void OnLevelFailure()
    {
		if(topKillzone)
		{
			_isDone = true;
		}
    }
}
