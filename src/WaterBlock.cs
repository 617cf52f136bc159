/*
 * A tap on this block turns on a water effect and douses each FireBlock within radius. It then
 * waits out a cooldown before showing the ready button again. The tap only works while the block's
 * body is non-kinematic and isReady is set. isReady and the two button sprites carry the ready
 * state from TurnOn through Cooldown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public partial class WaterBlock : MonoBehaviour {
	public float radius = 1f;
	public float coolDownTime = 5f;
	public bool isReady = true;
	public GameObject ReadyButton;
	public GameObject NotReadyButton;
	public GameObject effect;
	// Use this for initialization
	public virtual void Start () {
		((SpriteRenderer)NotReadyButton.GetComponent(typeof(SpriteRenderer))).enabled = false;
	}
	
	 public virtual void OnTapped(){
	 	if (GetComponent<Rigidbody2D>().isKinematic == true){
	 		return;
	 	}
		SwitchCheck();
	}

	public virtual void SwitchCheck(){
		// TurnOn clears isReady before its first yield, so any tap during the effect or the
		// cooldown does nothing.
		if (isReady == true){
			StartCoroutine (TurnOn ());
		}
	}

	// Display the effect and affect the fire
	public virtual IEnumerator TurnOn () {
		isReady = false;
		((SpriteRenderer)NotReadyButton.GetComponent(typeof(SpriteRenderer))).enabled = true;
		((SpriteRenderer)ReadyButton.GetComponent(typeof(SpriteRenderer))).enabled = false;
		((ParticleSystem) effect.GetComponent(typeof(ParticleSystem))).enableEmission = true;

		Vector2 objectPos = transform.position;
		Collider2D[] colliders2D = Physics2D.OverlapCircleAll(objectPos, radius);
		foreach (Collider2D hit in colliders2D) {
			Component fireCheck = hit.GetComponent("FireBlock");
			if (fireCheck != null) {
				Debug.Log("maybesploosh?");
				// Each fire block found costs half a second before it is doused, so with three
				// fires in range the last one is doused 1.5 seconds after the tap.
				yield return new WaitForSeconds(.5f);
				((FireBlock) hit.GetComponent(typeof(FireBlock))).Douse();

			}
		}	


		yield return new WaitForSeconds(1);

		((ParticleSystem) effect.GetComponent(typeof(ParticleSystem))).enableEmission = false;
		// Cooldown starts only after the effect stops. With the default 5 seconds and one fire in
		// range, the block is ready again 6.5 seconds after the tap (0.5 + 1 + 5).
		StartCoroutine(Cooldown());
	}

	// Wait, then display the ready state
	public virtual IEnumerator Cooldown () {
		yield return new WaitForSeconds(coolDownTime);
		((SpriteRenderer)NotReadyButton.GetComponent(typeof(SpriteRenderer))).enabled = false;
		((SpriteRenderer)ReadyButton.GetComponent(typeof(SpriteRenderer))).enabled = true;
		isReady = true;
	}
}
