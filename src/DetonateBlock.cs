/*
 * When this block is tapped while it is dynamic, it pushes every rigidbody within radius, except
 * those tagged "Contents", away and upward and spins it. It then spawns the boom effect and
 * destroys itself.
 */
using System;
using UnityEngine;

[System.Serializable]
public class DetonateBlock : MonoBehaviour {
	
	public float radius = 5.0f;
	public float power = 10.0f;
	public float upForce = 10.0f;
	public GameObject boom;
	
	public virtual void OnTapped (){
		if(GetComponent<Rigidbody2D>().isKinematic == false){
			Vector2 explosionPos = transform.position;
			Collider2D[] colliders2D = Physics2D.OverlapCircleAll(explosionPos, radius);
        	foreach (Collider2D hit in colliders2D) {
				if (hit && hit.GetComponent<Rigidbody2D>() && hit.tag != "Contents") {
					// This vector points from the hit body to the block and is not normalised.
					// With power 10, a body 2 units away gets twice the push of one 1 unit away.
					Vector2 direction = transform.position - hit.transform.position;
					// This is the angle between the two position vectors measured from the world
					// origin, not around the block, and it is scaled by power/4 into torque.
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
