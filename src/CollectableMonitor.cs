using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Watches the collectables under its object from the level's start. Once every one of them has
/// been rescued or is gone, the collection is over.
/// </summary>
public class CollectableMonitor : MonoBehaviour
{
    private List<AnyInsideBonusZone> m_collectables = new List<AnyInsideBonusZone>();
    private bool m_reported;

    void Start()
    {
        m_collectables.AddRange(GetComponentsInChildren<AnyInsideBonusZone>());
    }

    void Update()
    {
        if (m_reported || m_collectables.Count == 0)
        {
            return;
        }
        foreach (AnyInsideBonusZone collectable in m_collectables)
        {
            if (collectable != null && !collectable.isCollected)
            {
                return;
            }
        }
        m_reported = true;
        BroadcastRoot.BroadcastMessageToAll("OnCollectionGameOver", null);
    }
}
