/*
 * Detects when a destruction level has no valid moves left. Start switches the level-over check to
 * wait for stability and turns on destruction scoring. Each dropped or destroyed block triggers a
 * check, and when none of the conveyor's slots holds a block other than one named WreckingBall and
 * no live non-Metal block remains, OnNoValidMoves is broadcast to every root.
 */
using System;
using System.Linq;
using UnityEngine;

public class DestructionLevelController : MonoBehaviour
{
    Conveyor m_conveyor;
    UseAllBlocksLevelOver m_levelOver;

    void Start()
    {
        m_conveyor = FindObjectOfType<Conveyor>();
        m_levelOver = FindObjectOfType<UseAllBlocksLevelOver>();
        m_levelOver.waitForStability = true;
        SingletonBehaviour<LevelScore>.instance.destructionMode = true;
    }

    void OnBlockDropped(BlockBody block)
    {
        CheckForValidMove();
    }

    void OnBlockDestroyed(BlockBody block)
    {
        CheckForValidMove();
    }

    void CheckForValidMove()
    {
        // did this test after last block was destroyed, had to make sure there were still blocks to be launched
        if (m_conveyor == null)
            return;
        // Counts every slot, the preview slot included, that holds a block not named WreckingBall.
        var slots = from s
                    in m_conveyor.conveyorSlots
                    where s != null && s.block != null && s.block.name != "WreckingBall"
                    select s;

        if (slots.Count() == 0)
        {
            Debug.Log("ONLY WRECKING BALL");
            // Reached only when every slot is empty or holds the wrecking ball; any live block
            // that is not Metal still counts as a move.
            var blocks = FindObjectsOfType<BlockBody>().Where(b => b.isLive && b.blockType != "Metal").ToList();

            if (blocks.Count() == 0)
            {
                Debug.Log("NO VALID LIVE BLOCKS");
                NoValidMoves();
            }
        }
    }

    void NoValidMoves()
    {
        BroadcastRoot.BroadcastMessageToAll("OnNoValidMoves");
    }
}
