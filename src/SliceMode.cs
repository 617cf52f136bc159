/*
 * A control mode that turns a fast swipe into a sprite slice. A touch arms it, a move at or above
 * the minimum velocity fixes the slice start, and each later move tries to cut Default-layer
 * sprites along the line from that start to the finger. A cut pushes the pieces along the swipe,
 * moves them to the Unslicable layer, schedules their destruction and uses the active ability. A
 * swipe that is too slow or too long cancels the ability instead. Either way, control goes back to
 * the mode that was current when this one was enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SliceMode : ControlMode {

	private enum State {
		WaitingForTouchBegin,
		MovingUnderMinVelocity,
		Slicing
	}

	[SerializeField]
	private TrailRenderer m_trailRenderer;

	[SerializeField]
	private float m_sliceMinVelocity = 0.2f; // world units per second

	[SerializeField]
	private float m_sliceMaxTime = 0.1f; // seconds

	[SerializeField]
	private float m_sliceForceScale = 200f;
	
	[SerializeField]
	private float m_slicedPieceLifetime = 2f; // seconds

	private int m_sliceLayerMask; // collision mask. 
	private int m_unslicableLayer;
	private State m_state;
	private Vector2 m_sliceStartPosition;
	private float m_sliceStartTime;
	private List<SpriteSlicer2DSliceInfo> m_slicedSpriteInfos = new List<SpriteSlicer2DSliceInfo>();
	private ControlMode m_prevControlMode;

	protected void Awake() {
		if(m_trailRenderer == null) {
			m_trailRenderer = GetComponentInChildren<TrailRenderer>();
		}
		CacheSlicingLayers();
	}

	protected override void OnEnable() {
		// This is captured before base.OnEnable runs, so DisableSlicing can re-enable the mode
		// that was active before this one.
		m_prevControlMode = ControlMode.current;
		m_state = State.WaitingForTouchBegin;
		base.OnEnable();
	}

	private void CacheSlicingLayers() {
		// Only the Default layer can be sliced; pieces moved to Unslicable are excluded from later
		// cuts.
		m_sliceLayerMask = (1 << LayerMask.NameToLayer("Default"));
		m_unslicableLayer = LayerMask.NameToLayer("Unslicable");
	}

	public override InputPassing OnTouchBegan(InputTouch touch) {
		m_state = State.MovingUnderMinVelocity;		
		return InputPassing.Hold;
	}
	
	public override InputPassing OnTouchMoved(InputTouch touch) {
		UpdateTrail(touch.worldPosition);
	
		// Execute slice after finger has moved quickly
		if(m_state == State.MovingUnderMinVelocity) {
			// The per-move velocity must reach m_sliceMinVelocity (0.2 by default) before the
			// slice start point and time are fixed.
			if(touch.deltaPrevWorldVelocity.magnitude >= m_sliceMinVelocity) {
				StartSlice(touch);
			}
		} else { 
			// while slicing
			
			if(AttemptSlice(touch)) {
				Ability.activeAbility.Use();
				DisableSlicing();
				return InputPassing.Hold;
			}

			Vector3 sliceVelocity = GetSliceVelocity(touch);
			// The speed is averaged from the slice start. Starting at x=0 and reaching x=0.01
			// after 0.1 s gives 0.1 units/s, which is under 0.2, so the slice cancels. A slice
			// also cancels once m_sliceMaxTime (0.1 s) passes without a cut.
			if(sliceVelocity.magnitude <= m_sliceMinVelocity || touch.time - m_sliceStartTime >= m_sliceMaxTime) {
				Ability.activeAbility.Cancel();
				DisableSlicing();
				return InputPassing.Hold;
			}
		}
		return InputPassing.Hold;
	}

	public override InputPassing OnTouchStationary(InputTouch touch) {
		return InputPassing.Hold;
	}
	
	public override InputPassing OnTouchEnded(InputTouch touch) {
		// A touch that ends before a cut neither uses nor cancels the ability here.
		return InputPassing.Consume;
	}

	private void StartSlice(InputTouch touch) {
		m_sliceStartPosition = touch.worldPosition;
		m_sliceStartTime = touch.time;
		m_state = State.Slicing;
	}

	private bool AttemptSlice(InputTouch touch) {

		// The list is filled by ref and cleared after a successful cut, so each attempt starts
		// empty.
		SpriteSlicer2D.SliceAllSprites(m_sliceStartPosition, touch.worldPosition, true, ref m_slicedSpriteInfos, m_sliceLayerMask);
		
		if(m_slicedSpriteInfos.Count > 0) {
			// The force is the scaled average velocity: a swipe at 2 units/s times 200 gives a
			// push of magnitude 400.
			Vector3 sliceVelocity = m_sliceForceScale * GetSliceVelocity(touch);
			
			foreach(SpriteSlicer2DSliceInfo info in m_slicedSpriteInfos) {
				foreach(GameObject obj in info.ChildObjects) {
					obj.GetComponent<Rigidbody2D>().AddForce(sliceVelocity);
					// Moving pieces off the Default layer keeps them from being cut again before
					// they are destroyed.
					obj.layer = m_unslicableLayer;
					StartCoroutine(WaitAndDestroy(obj));
				}
			}
			
			m_slicedSpriteInfos.Clear();

			return true;
		}
		
		return false;
	}

	private Vector3 GetSliceVelocity(InputTouch touch) {
		Vector2 sliceDisplacement = touch.worldPosition - m_sliceStartPosition;
		float dt = touch.time - m_sliceStartTime;
		return sliceDisplacement / dt;
	}
	
	private IEnumerator WaitAndDestroy(GameObject gameObj) {
		
		yield return new WaitForSeconds(m_slicedPieceLifetime);
		
		Destroy (gameObj);
	}

	private void DisableSlicing() {
		// Re-enabling the previous mode hands input back to it; the reference is then dropped.
		m_prevControlMode.enabled = true;
		m_prevControlMode = null;
	}

	public override bool Cancel() {
		DisableSlicing();
		Ability.activeAbility.Cancel();
		return true;
	}

	private void UpdateTrail(Vector3 pos) {
		if(m_trailRenderer != null) {
			// The trail is placed at a fixed z of -9, whatever the touch depth.
			pos.z = -9f;
			m_trailRenderer.transform.position = pos;
		}
	}
}
