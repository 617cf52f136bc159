/*
 * Turns a block into a speaker that starts once its rigidbody is dynamic. Update starts SwitchOn,
 * which plays the audio and, after each delay in beatsTime in turn, lifts every rigidbody within
 * radius by power*100. TriggerBeats is a one-off radial blast with push, lift and torque, and the
 * BeatsEffect pair switches the boom particle emission on and off.
 */
using System;
using System.Collections;
using UnityEngine;

[System.Serializable]
public class ExtendedBeatsBlock : MonoBehaviour {
	
	public float radius = 5.0f;
	public float power = 10.0f;
	public float upForce = 10.0f;
	public float[] beatsTime;
	public float[] beatsStrength;
	public GameObject boom;
	
	public bool beats;
	
	void Start (){
	
	}
	
	void Update (){
		// SwitchOn sets beats before its first yield, so only one coroutine starts, and nothing
		// here clears the flag, so the sequence plays once.
		if(beats==false && GetComponent<Rigidbody2D>().isKinematic == false){
			StartCoroutine(SwitchOn());
		}
	}
	
	public virtual IEnumerator SwitchOn (){
		beats = true;
		GetComponent<AudioSource>().Play();
		foreach(float time in beatsTime){
			// The delays add up. For example, beatsTime {1, 0.5} pulses at 1 s and again at 1.5 s
			// after switching on.
			yield return new WaitForSeconds(time);
			Vector2 explosionPos = transform.position;
			Collider2D[] colliders2D = Physics2D.OverlapCircleAll(explosionPos, radius);
			foreach (Collider2D hit in colliders2D) {
				// Unlike the blasts, this lift has no tag filter, so every rigidbody in range is
				// lifted.
				if (hit && hit.GetComponent<Rigidbody2D>()) {
					hit.GetComponent<Rigidbody2D>().AddForce(Vector2.up * (power*100));
				}
			}
		}
	}
	
	public virtual void TriggerBeats (){
		GetComponent<AudioSource>().Play();
		Vector2 explosionPos = transform.position;
		Collider2D[] colliders2D = Physics2D.OverlapCircleAll(explosionPos, radius);
		foreach (Collider2D hit in colliders2D) {
			if (hit && hit.GetComponent<Rigidbody2D>()) {
				Vector2 direction = transform.position - hit.transform.position;
				float angle = Vector2.Angle(transform.position,hit.transform.position);
				hit.GetComponent<Rigidbody2D>().AddForceAtPosition(-direction * (power*100), explosionPos);
				hit.GetComponent<Rigidbody2D>().AddForce(Vector2.up * (upForce*100));
				hit.GetComponent<Rigidbody2D>().AddTorque((angle*(power/4)));
			}
		}
	}
	
	public virtual void BeatsEffect (){
		boom.GetComponent<ParticleSystem>().enableEmission = true;
	}
	
	public virtual void BeatsEffectOff (){
		boom.GetComponent<ParticleSystem>().enableEmission = false;
	}
	
	
	public virtual void Main (){}
}
