/*
 * An Animator state callback that moves the transition on. Entering TransitionInComplete starts
 * the scene load. Entering TransitionOutComplete shows the unlocked-power dialog if one was
 * recorded, then destroys the TransitionController.
 */
using UnityEngine;

public class TransitionEvents : StateMachineBehaviour
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Relies on a TransitionController being present when either state is entered.
		TransitionController controller = FindObjectOfType<TransitionController>();

		if (stateInfo.IsName("TransitionInComplete"))
		{
			controller.LoadNextLevel();
		}
		else if (stateInfo.IsName("TransitionOutComplete"))
		{
			if (controller.unlockedPower)
			{
				ShipMenuController ship = FindObjectOfType<ShipMenuController>();

				ship.ShowUnlockedPower(controller.unlockedPowerName);
			}
				
			Destroy(controller.gameObject);
		}
	}
}
