/*
 * Base for input modes, of which at most one is enabled at a time through a static current
 * reference. Enabling a mode disables the previous one and broadcasts the change to all listeners.
 * Subclasses filter which blocks they may touch with CanAffectBlock, and they dim or restore
 * blocks with the hilight helpers.
 */
using UnityEngine;

using System.Collections.Generic;
using System;

public abstract class ControlMode : InputResponder
{
	[SerializeField]
	private bool m_selectByBlockType;
	[SerializeField]
	private List<string> m_selectableBlockTypes;
	[SerializeField]
	private bool m_selectConveyorBlocks = false;
	[SerializeField]
	private bool m_selectLiveBlocks = true;

	protected void HilightBlocks(Predicate<BlockBody> predicate)
	{
		BlockBody[] blocks = transform.root.GetComponentsInChildren<BlockBody>();
		foreach(BlockBody b in blocks) {
			// Blocks held in a conveyor slot are left out of dimming and restoring.
			if (b.transform.parent.GetComponent<ConveyorSlot>()) {
				continue;
			}
			// Blocks that fail the predicate are hidden, and blocks that pass are left as they
			// are.
			if (!predicate(b)) {
				b.BroadcastMessage("OnBlockHide", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	protected void RemoveHilights()
	{
		BlockBody[] blocks = transform.root.GetComponentsInChildren<BlockBody>();
		foreach(BlockBody b in blocks) {
			if (b.transform.parent.GetComponent<ConveyorSlot>()) {
				continue;
			}
			b.BroadcastMessage("OnBlockShow", SendMessageOptions.DontRequireReceiver);
		}
	}

	private static ControlMode s_current;
	public static ControlMode current
	{
		get
		{
			return s_current;
		}
	}

	public virtual bool Cancel()
	{
		return false;
	}

	protected virtual void OnEnable()
	{
		if (s_current != null) {
			// Disabling the old mode runs its OnDisable before this mode takes the slot.
			s_current.enabled = false;
		}
		s_current = this;
		BroadcastRoot.BroadcastMessageToAll("OnControlModeEnabled", this);
	}

	protected virtual void OnDisable()
	{
		// The check keeps a mode that was replaced earlier from clearing its successor.
		if (s_current == this) {
			s_current = null;
		}
		BroadcastRoot.BroadcastMessageToAll("OnControlModeDisabled", this);
	}

	protected virtual bool CanAffectBlock(BlockBody block)
	{
		// A block must first pass the live or conveyor switch, and then the type list if type
		// filtering is on.
		if ( (block.isLive && m_selectLiveBlocks) ||
		     (!block.isLive && m_selectConveyorBlocks) ) {
			if (m_selectByBlockType) {
				if (m_selectableBlockTypes.Contains(block.blockType)) {
					return true;
				}
			}
			else {
				return true;
			}
		}
		return false;
	}
}
