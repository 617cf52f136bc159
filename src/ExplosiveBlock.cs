/*
 * When this block is hit by another ExplosiveBlock, it spawns a contact effect at each contact
 * point, plays "det" on every body animator, and detonates one second later. The blast pushes
 * rigidbodies within radius outward and upward, skipping those tagged "Contents". It then spawns
 * deadbody and boom, deactivates the toRemove objects, and passes zeros to
 * BlockPlacementPoints.UpdateBonusMultiplier. Finally it hides, disables and destroys itself.
 */
using System;
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ExplosiveBlock : MonoBehaviour {
	
	public float checkradius = 2.0f;
	public float radius = 5.0f;
	public float power = 10.0f;
	public float upForce = 10.0f;
	public GameObject boom;
	public GameObject[] body;
	public GameObject deadbody;
	public GameObject contactEffect;
	public Transform bodySpawn;
	public GameObject[] toRemove;
	
	public bool activated;
	
	void Start (){
	
	}
	
	public virtual void OnCollisionEnter2D ( Collision2D  coll   ){
		Component explosive = coll.gameObject.GetComponent("ExplosiveBlock");
		// Detonate sets activated before its first yield, so hits during the fuse do not start a
		// second countdown. Two fresh explosive blocks that collide each explode.
		if(explosive!=null && activated==false){
			foreach(ContactPoint2D contact in coll.contacts){
				GameObject clone = Instantiate(contactEffect, contact.point, Quaternion.identity) as GameObject;
				// The effect is parented to the block, so it moves with the block until the block
				// is destroyed.
				clone.transform.parent = gameObject.transform;
			}
			Explode();	
		}
	}
	
	public virtual void Explode (){
		foreach(GameObject part in body){
			Animator animator = part.GetComponent(typeof(Animator)) as Animator;
			animator.Play("det");
		}
		Debug.Log("boom");
		StartCoroutine(Detonate());
	}
	
	public virtual IEnumerator  Detonate (){
		activated = true;
		yield return new WaitForSeconds(1);
		Vector2 explosionPos = transform.position;
		Collider2D[] colliders2D = Physics2D.OverlapCircleAll(explosionPos, radius);
		foreach (Collider2D hit in colliders2D) {
			if (hit && hit.GetComponent<Rigidbody2D>() && hit.tag != "Contents") {
				// The push is not normalised, so it grows with the body's distance from the
				// centre.
				Vector2 direction = transform.position - hit.transform.position;
				float angle = Vector2.Angle(transform.position,hit.transform.position);
				hit.GetComponent<Rigidbody2D>().AddForceAtPosition(-direction * (power*100), explosionPos);
				hit.GetComponent<Rigidbody2D>().AddForce(Vector2.up * (upForce*100));
				hit.GetComponent<Rigidbody2D>().AddTorque((angle*(power/4)));
			}
		}
		Instantiate(deadbody,bodySpawn.position,transform.rotation);
		Instantiate(boom,transform.position,transform.rotation);
		foreach(GameObject removed in toRemove){
			removed.SetActive(false);
		}
		SpriteRenderer sprite = GetComponent(typeof(SpriteRenderer)) as SpriteRenderer;
		sprite.enabled = false;
		BlockPlacementPoints points = GetComponent(typeof(BlockPlacementPoints)) as BlockPlacementPoints;
		points.UpdateBonusMultiplier(0,0);
		// The collider is disabled at once because Destroy takes effect only at the end of the
		// frame.
		Collider2D c = GetComponent(typeof(Collider2D)) as Collider2D;
		c.enabled = false;
		Destroy(gameObject);
	}
	
	
	public virtual void Main (){}
}
