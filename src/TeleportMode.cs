/*
 * Picking a live block lifts it from the world, uses the ability, and hands the block to the
 * PlacementMode object, which continues moving it with the same touch.
 */
using UnityEngine;

public class TeleportMode : SelectBlockMode {	
	protected override void BlockSelected(InputTouch touch, BlockBody block) {
		if (block.isLive) {

			block.PickupFromWorld();
			
			Ability.activeAbility.Use();
			
			Disable();
			
			PlacementMode otherModeComp = GameObject.Find ("PlacementMode").GetComponent<PlacementMode>();
			otherModeComp.PickUpBlock(block, touch.worldPosition);
			otherModeComp.OnTouchMoved(touch);
		}
	}
}
