/*
 * Tracks the collectable zones in a collection level. Start tells the UseAllBlocksLevelOver to
 * wait for collection and gathers every AnyInsideBonusZone under the Collectables object.
 * Collected and OnBlockDestroyed keep the count in step with LevelScore. When the count lands on a
 * star threshold, they show a gained or lost star after a delay. Once every remaining collectable
 * is collected, Update broadcasts OnCollectionGameOver a single time; OnLevelFailure freezes all
 * further counting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CollectionLevelController : MonoBehaviour {
	
	public GameObject StarEarnedPrefab;
	public GameObject StarLostPrefab;

    private UseAllBlocksLevelOver m_levelOver;


    private List<Animator>            m_collectableIcons;
    public List<Animator> collectableIcons { get { return m_collectableIcons; } }

    private List<AnyInsideBonusZone>  m_collectables;
    public List<AnyInsideBonusZone> collectables { get { return m_collectables; } }


    private int m_numCollected;
    public int numCollected { get { return m_numCollected; } }

    /// <summary>
    /// Destroyed collectables are removed from the list. With 5 zones and one destroyed, 4
    /// collected is therefore enough.
    /// </summary>
    public bool allCollected { get { return m_collectables.Count == m_numCollected; } }

    public bool anyCollecting { get { return m_collectables.Any(c => c.isCollecting); } }


    [SerializeField]
    private Animator              m_collectablePoint;

    [SerializeField]
    private Animator              m_collectableStar;

    private bool _IsDone = false;

    private void Start() {
	    m_levelOver = FindObjectOfType<UseAllBlocksLevelOver>();
	    // This runs in Start, so a UseAllBlocksLevelOver must already exist in the scene at that
	    // point.
	    m_levelOver.waitForCollection = true;

	    GameObject group = GameObject.Find("Collectables");
	    m_collectables = group.FindComponentsInChildren<AnyInsideBonusZone>();
	}
	
	public void Collected(AnyInsideBonusZone collectable) {
        if(_IsDone) return;

        // Zones that were not found under Collectables at Start are ignored.
        if(m_collectables.Contains(collectable)) {
            m_numCollected++;
            SingletonBehaviour<LevelScore>.instance.Collected(collectable);
            StartCoroutine(WaitToDisplayGainStar());
        }
	}

    private void OnBlockDestroyed(BlockBody block) {
        if(_IsDone) return;

        // Only a block carrying a tracked zone has any effect: that zone leaves the goal list,
        // LevelScore is told, and the collected count drops by one.
        AnyInsideBonusZone zone = block.FindComponent<AnyInsideBonusZone>();
        if(null != zone && m_collectables.Contains(zone)) {
            m_collectables.Remove(zone);
            SingletonBehaviour<LevelScore>.instance.Uncollected(zone);
            m_numCollected--;
            StartCoroutine(WaitToDisplayLossStar());
        }
    }


    private void Update() {
        if(allCollected) {
            // Disabling the component first stops the broadcast from repeating on later frames.
            enabled = false;
            BroadcastRoot.BroadcastMessageToAll("OnCollectionGameOver",null);
        }
    }

    public void OnLevelFailure() {
        _IsDone = true;
    }

	IEnumerator WaitToDisplayGainStar()
	{
        // Thresholds come from starScores[0] to [2]. With thresholds 1, 3 and 5, reaching 3
        // collected shows an earned star 1.5 seconds later.
        if(m_numCollected == SingletonBehaviour<LevelScore>.instance.starScores[0] ||
           m_numCollected == SingletonBehaviour<LevelScore>.instance.starScores[1] ||
           m_numCollected == SingletonBehaviour<LevelScore>.instance.starScores[2]) {
			        
            yield return new WaitForSeconds(1.5f);

            GameObject go = Instantiate(StarEarnedPrefab);
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = new Vector3(1,1,1);
        }
	}

    IEnumerator WaitToDisplayLossStar()
    {
        // A lost star appears when the count falls to one below a threshold. With thresholds 1, 3
        // and 5, dropping from 3 to 2 shows it.
        if(m_numCollected == SingletonBehaviour<LevelScore>.instance.starScores[0] - 1 ||
           m_numCollected == SingletonBehaviour<LevelScore>.instance.starScores[1] - 1 ||
           m_numCollected == SingletonBehaviour<LevelScore>.instance.starScores[2] - 1) {

            yield return new WaitForSeconds(1.5f);

            GameObject go = Instantiate(StarLostPrefab);
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = new Vector3(1,1,1);
        }
    }
}
