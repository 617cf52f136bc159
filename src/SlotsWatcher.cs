using UnityEngine;

/// <summary>
/// In slots mode a rescued alien must not be lost: when a block that carries one is destroyed,
/// the level is over.
/// </summary>
public class SlotsWatcher : MonoBehaviour
{
    void OnBlockDestroyed(BlockBody block)
    {
        if (block.isUpgraded && !block.HumanPlaced)
        {
            BroadcastRoot.BroadcastMessageToAll("OnKeyBlockLost", block);
        }
    }
}
