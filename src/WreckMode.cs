/*
 * When a block is picked, every object with a Rigidbody2D within m_radius of the touch is
 * destroyed. Metal-tagged objects are skipped, and Unstable-tagged objects are sent Explode
 * instead. An explosion effect is then spawned at the touch point.
 */
using UnityEngine;

public class WreckMode : SelectBlockMode {

	[SerializeField]
	private GameObject m_explosion;

	[SerializeField]
	private float m_radius = 0.1f;

	protected override void BlockSelected(InputTouch touch, BlockBody block) {

		Collider2D[] overlaps = Physics2D.OverlapCircleAll(touch.worldPosition, m_radius);

		foreach(Collider2D coll in overlaps) {
			if(coll.GetComponent<Rigidbody2D>() != null) {
				// The Metal check reads the collider's tag, and the Unstable check reads its
				// GameObject's tag; both refer to the same object.
				if(coll.tag != "Metal") {
					if(coll.gameObject.tag == "Unstable") {
						coll.SendMessage("Explode", SendMessageOptions.DontRequireReceiver); 
					} else {
						Destroy(coll.gameObject);
					}
				}
			}
		}

		if(m_explosion != null) {
			Instantiate(m_explosion, new Vector3(touch.worldPosition.x, touch.worldPosition.y, 0f),Quaternion.identity);
		}
		
		base.BlockSelected(touch, block);
	}
}
