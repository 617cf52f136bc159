/*
 * Stores the tube a dialog acts on and, while enabled, stops the tube menu's canvas group from
 * taking raycasts, restoring them when disabled.
 */
using UnityEngine;

public class TubeDialog : MonoBehaviour {

	protected TubeController m_tube;
	TubeMenuController m_tubeMenu;

	// Set the current tube (prompt pertains to)
	private void SetTubeContoller (TubeController tube) {
		m_tube = tube;
	}

	void OnEnable() {
		m_tubeMenu = FindObjectOfType<TubeMenuController> ();
		m_tubeMenu.GetComponent<CanvasGroup> ().blocksRaycasts = false;
	}

	void OnDisable() {
		m_tubeMenu.GetComponent<CanvasGroup> ().blocksRaycasts = true;
	}
}
