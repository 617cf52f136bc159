/*
 * Explodes on its first collision with a dynamic rigidbody. Bodies within radius, except those
 * tagged "Contents", are pushed away by power*100 times their offset, lifted by upForce*100 and
 * given torque. Then the boom effect spawns and this object is destroyed.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ExplosiveTouch : MonoBehaviour {
	public float radius = 5.0f;
	public float power = 10.0f;
	public float upForce = 10.0f;
	public GameObject boom;
	
	public virtual void OnCollisionEnter2D ( Collision2D  thing   ){
		// Contacts with static colliders or kinematic bodies are ignored, so the object survives
		// them.
		if(thing.rigidbody && thing.rigidbody.isKinematic == false){
			Vector2 explosionPos = transform.position;
			Collider2D[] colliders2D = Physics2D.OverlapCircleAll(explosionPos, radius);
        	foreach (Collider2D hit in colliders2D) {
				if (hit && hit.GetComponent<Rigidbody2D>() && hit.tag != "Contents") {
					Vector2 direction = transform.position - hit.transform.position;
					float angle = Vector2.Angle(transform.position,hit.transform.position);
					hit.GetComponent<Rigidbody2D>().AddForceAtPosition(-direction * (power*100), explosionPos);
					hit.GetComponent<Rigidbody2D>().AddForce(Vector2.up * (upForce*100));
					hit.GetComponent<Rigidbody2D>().AddTorque((angle*(power/4)));
					Debug.Log(direction);
				}
			}
			Instantiate(boom,transform.position,transform.rotation);
			Destroy(gameObject);
		}
	}
	
	
	public virtual void Main (){}
}
