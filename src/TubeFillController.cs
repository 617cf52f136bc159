using UnityEngine;
using UnityEngine.UI;

public class TubeFillController : TubeDialog {

	// Called when an alien to fill the tube with is chosen
	public void FillTube(UIPurchaseItem item) {
		m_tube.Fill(item.itemId);
	}

	public void SpeedGrowth() {
		// This ends the current growth at once. The tube turns Grown on its next Update.
		m_tube.SpeedGrowth ();
	}
}
