/*
 * Builds a physical chain between two tapped objects. The first tap records the object and the
 * touch point in that object's local space, and tints the object if it is a block. Tapping the
 * same object again cancels. Tapping a different object spends the active ability, removes the
 * tint from both objects, spawns hinge-jointed link prefabs between the two stored points and then
 * calls Disable. The two object fields are the only state carried between taps.
 */
using UnityEngine;

public class ChainMode : SelectBlockMode
{
	[SerializeField]
	private GameObject m_chainLink;
	[SerializeField]
	private GameObject m_effectPrefab;
	[SerializeField]
	private bool m_linkToTouch = true;

	private GameObject m_firstObject;
	private Vector2 m_firstTouch;
	private GameObject m_secondObject;
	private Vector2 m_secondTouch;

	protected override void OnEnable()
	{
		base.OnEnable();
		// Clears any half-made selection so that each activation starts from the first tap.
		m_firstObject = m_secondObject = null;
	}

	public override InputPassing OnTouchBegan(InputTouch touch)
	{
		// The touch is consumed even when nothing is hit, so input never passes through this mode.
		Collider2D hit = Physics2D.OverlapPoint(touch.worldPosition, m_selectLayer.value);
		if (hit != null) {
			BlockBody hitBlock = hit.GetComponent<BlockBody>();
			if (hitBlock != null) {
				if (CanAffectBlock(hitBlock)) {
					ObjectSelected(touch, hitBlock.gameObject);
				}
			}
			else if (hit.GetComponent<Rigidbody2D>()) {
				ObjectSelected(touch, hit.gameObject);
			}
		}
		return InputPassing.Consume;
	}

	private void ObjectSelected(InputTouch touch, GameObject obj)
	{
		if (m_effectPrefab != null) {
			Instantiate(m_effectPrefab, touch.worldPosition, Quaternion.identity);
		}
		if (m_firstObject == null) {
			m_firstObject = obj;
			// The point is stored in local space so the anchor follows the object if it moves
			// between taps.
			m_firstTouch = obj.transform.InverseTransformPoint(touch.worldPosition);
			BlockBody block = obj.GetComponent<BlockBody>();
			if (block) {
				HighlightBlock(block);
			}
		}
		else {
			if (obj == m_firstObject) {
				Cancel(); // cancelled
			}
			else {
				// The ability is spent only once a second, distinct object completes the pair.
				Ability.activeAbility.Use();
				m_secondObject = obj;
				m_secondTouch = obj.transform.InverseTransformPoint(touch.worldPosition);

				BlockBody block = m_secondObject.GetComponent<BlockBody>();
				if (block) {
					UnhighlightBlock(block);
				}
				block = m_firstObject.GetComponent<BlockBody>();
				if (block) {
					UnhighlightBlock(block);
				}

				CreateChain(m_firstObject, m_firstTouch, m_secondObject, m_secondTouch);
				Disable();
			}
		}
	}

	public override bool Cancel ()
	{
		if (null != m_firstObject) {
			BlockBody block = m_firstObject.GetComponent<BlockBody>();
			if (block) {
				UnhighlightBlock(block);
			}
		}
		if (null != m_secondObject) {
			BlockBody block = m_secondObject.GetComponent<BlockBody>();
			if (block) {
				UnhighlightBlock(block);
			}
		}
		return base.Cancel();
	}

	private void HighlightBlock(BlockBody block)
	{
		SpriteRenderer rend = block.GetComponent<SpriteRenderer>();
		if (rend) {
			rend.color = Color.yellow;
		}

		SpriteRenderer[] renderers = block.GetComponentsInChildren<SpriteRenderer>();
		foreach(SpriteRenderer r in renderers) {
			r.color = Color.yellow;
		}
	}

	private void UnhighlightBlock(BlockBody block)
	{
		SpriteRenderer rend = block.GetComponent<SpriteRenderer>();
		if (rend) {
			rend.color = Color.white;
		}

		SpriteRenderer[] renderers = block.GetComponentsInChildren<SpriteRenderer>();
		foreach(SpriteRenderer r in renderers) {
			r.color = Color.white;
		}
	}

	private void OnBlockDestroyed(BlockBody block)
	{
		// Only the pending first object matters here, because the second object ends the mode in
		// the same call that sets it.
		if (enabled && m_firstObject == block.gameObject) {
			Cancel();
		}
	}

	private void CreateChain(GameObject block1, Vector2 block1touch, GameObject block2, Vector2 block2touch)
	{
		Transform b1 = block1.transform;
		Transform b2 = block2.transform;

		// With touch linking off, both ends attach at the objects' origins instead of the tapped
		// points.
		if (!m_linkToTouch) {
			block1touch = block2touch = Vector3.zero;
		}

		Vector3 point1 = b1.TransformPoint(block1touch);
		Vector3 point2 = b2.TransformPoint(block2touch);

		GameObject link = (GameObject)Instantiate(m_chainLink, Vector3.zero, Quaternion.identity);
		HingeJoint2D joint = link.GetComponent<HingeJoint2D>();
		Transform lhs, rhs;
		Vector3 lhsPoint, rhsPoint;
		Vector2 lhsTouch, rhsTouch;
		// The ends are ordered by x so that the chain is always laid from the left point to the
		// right point.
		if (point1.x < point2.x) {
			lhsPoint = point1;
			rhsPoint = point2;
			lhs = b1;
			rhs = b2;
			lhsTouch = block1touch;
			rhsTouch = block2touch;
		}
		else {
			lhsPoint = point2;
			rhsPoint = point1;
			lhs = b2;
			rhs = b1;
			lhsTouch = block2touch;
			rhsTouch = block1touch;
		}

		Vector3 dir = -(lhsPoint-rhsPoint);
		float length = dir.magnitude;
		dir /= length;

		// The link is shifted back by its scaled anchor, so that the anchor lands exactly on
		// lhsPoint.
		Vector3 offset = -joint.anchor.x * dir;
		Quaternion rot = Quaternion.FromToRotation(Vector3.right, dir);

		// The prefab's anchor and connectedAnchor mark the two ends of one link, so their x gap
		// gives its unscaled length.
		float linkLength = joint.connectedAnchor.x - joint.anchor.x;
		// This is copied before the first joint's connectedAnchor is overwritten, because the
		// final joint needs the prefab value.
		Vector2 lhsConnectPoint = joint.connectedAnchor;

		// For example, a gap of 4.5 with links of length 1 gives 5 links at scale 0.855, which
		// spans 95% of the gap.
		int count = Mathf.CeilToInt(length / linkLength);
		float scale = (0.95f*length) / (linkLength*count);

		Vector3 nextPos = lhsPoint + offset * scale;
		link.transform.position = nextPos;
		link.transform.rotation = rot;
		link.transform.localScale = new Vector3(scale, scale, 1.0f);
		joint.connectedBody = lhs.GetComponent<Rigidbody2D>();
		joint.connectedAnchor = lhsTouch;

		GameObject lastLink = link;
		// Each later link's prefab joint is attached to the previous link's body.
		for (int i = 1; i < count; ++i) {
			nextPos += dir * linkLength * scale;
			link = (GameObject)Instantiate(m_chainLink, nextPos, rot);
			link.transform.localScale = new Vector3(scale, scale, 1.0f);
			joint = link.GetComponent<HingeJoint2D>();
			joint.connectedBody = lastLink.GetComponent<Rigidbody2D>();
			lastLink = link;
		}

		// An extra joint ties the far end of the last link to the right object. When there is only
		// one link, that link holds both end joints.
		joint = link.AddComponent<HingeJoint2D>();
		joint.connectedBody = rhs.GetComponent<Rigidbody2D>();
		joint.anchor = lhsConnectPoint;
		joint.connectedAnchor = rhsTouch;
	}
}
