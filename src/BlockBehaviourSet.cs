/*
 * Pairs block behaviours with visual templates in a serializable list. FindBehaviour skips entries
 * with no behaviour and returns the first entry whose behaviour name matches, or null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BlockBehaviourEntry
{
	public BlockBehaviour 		behaviour;
	public BlockVisualTemplate 	visuals;
}

[Serializable]
public class BlockBehaviourSet
{
    public List<BlockBehaviourEntry> behaviours;

	public BlockBehaviourEntry FindBehaviour(string behaviourName)
	{
		return behaviours.Find(b => b.behaviour != null && b.behaviour.name == behaviourName);
	}

	public void AddBehaviour(BlockBehaviour bhv, BlockVisualTemplate bvt)
	{
        behaviours.Add(new BlockBehaviourEntry() { behaviour = bhv, visuals=bvt });
    }
}
