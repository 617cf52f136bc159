using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public partial class Turret : MonoBehaviour {
	public GameObject turret;
	public GameObject explosion;
	public float turnSpeed = 5f;
	public LineRenderer laser;
	public float radius = 5f;
	public float killtime = 0.09f;
	bool targeting;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// A new Target coroutine starts on a physics step once the last one has finished, but only
	/// while this block's body is non-kinematic.
	/// </summary>
	void FixedUpdate()
	{
		if (!GetComponent<Rigidbody2D>().isKinematic && !targeting)
			StartCoroutine(Target());
	}

	// Disabling the object stops a running Target, so the next physics step may start another.
	void OnDisable() { targeting = false; }

	// do the turret animation and then kill
	public virtual IEnumerator Target () {
		targeting = true;
		Vector2 objectPos = transform.position;
		Collider2D[] colliders2D = Physics2D.OverlapCircleAll(objectPos, radius);
		List<Collider2D> colliders2DList = new List<Collider2D>(colliders2D);
		// Each collider found in the radius is handled at most once in random order, then removed
		// from this local list.
		while (colliders2DList.Count != 0) {
			int iRandomIndex = Random.Range(0, colliders2DList.Count);
			Collider2D hit = colliders2DList[iRandomIndex];

			if (hit && hit.tag == "Cow") {
				//Set up cow rotation
	        	Quaternion newRotCow = Quaternion.LookRotation (transform.position - hit.transform.position, Vector3.forward);

	        	// Keeping only the z and w parts limits the aim to turning within the 2D plane.
	        	newRotCow.x = 0;
				newRotCow.y = 0;

	        	// Turns only part of the way per call: 0.02 s * 5 = 0.1 of the angle.
	        	turret.transform.rotation = Quaternion.Slerp(turret.transform.rotation, newRotCow, Time.deltaTime*turnSpeed);
	        	laser.SetPosition (0, new Vector3(turret.transform.position.x, turret.transform.position.y, turret.transform.position.z));
				laser.SetPosition (1, new Vector3(hit.transform.position.x, hit.transform.position.y, hit.transform.position.z));
	        	// The target can be destroyed during this wait, and Unity's null check on
	        	// destroyed objects catches that.
	        	yield return new WaitForSeconds(killtime);
	        	if (hit!= null)
	        	{
	        		Vector3 newposCow = hit.transform.position;

	        		// Pull the beam end back to the muzzle so the laser collapses after the shot.
	        		laser.SetPosition (1, new Vector3(turret.transform.position.x, turret.transform.position.y, turret.transform.position.z));
					StartCoroutine( ( (CowMove) hit.GetComponent(typeof(CowMove)) ).Splat() );
	        		Instantiate(explosion, newposCow, transform.rotation);
	        	}
			}

			// The hit is checked again because the cow branch can yield first, and a kinematic
			// bullet is left alone.
			if (hit && hit.GetComponent<Rigidbody2D>() && !hit.GetComponent<Rigidbody2D>().isKinematic && hit.tag == "Bullet") {
	        	//Find new rotation we need to rotate to
	        	Quaternion newRot = Quaternion.LookRotation (transform.position - hit.transform.position, Vector3.forward);

	        	newRot.x = 0;
				newRot.y = 0;

	        	turret.transform.rotation = Quaternion.Slerp(turret.transform.rotation, newRot, Time.deltaTime*turnSpeed);
	        	laser.SetPosition (0, new Vector3(turret.transform.position.x, turret.transform.position.y, turret.transform.position.z));
				laser.SetPosition (1, new Vector3(hit.transform.position.x, hit.transform.position.y, hit.transform.position.z));
	        	yield return new WaitForSeconds(killtime);
	        	if (hit!= null)
	        	{
	        		Vector3 newpos = hit.transform.position;

	        		laser.SetPosition (1, new Vector3(turret.transform.position.x, turret.transform.position.y, turret.transform.position.z));
	        		Instantiate(explosion, newpos, transform.rotation);

	        		Destroy (hit.gameObject);
	        	}
	        	else laser.SetPosition (1, new Vector3(turret.transform.position.x, turret.transform.position.y, turret.transform.position.z));

	        }

			colliders2DList.RemoveAt(iRandomIndex);

		}
		targeting = false;
    }
}
