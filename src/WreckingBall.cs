/*
 * Keeps the ball disabled until its own block is selected, then each frame raycasts downward to
 * find the object beneath it and highlights non-Metal blocks. When the ball is dropped, it stops
 * colliding and runs WreckIt, which pins the ball to that object and either detonates an Unstable
 * object and destroys the ball, or calls Target on each of the object's effects after a short
 * delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class WreckingBall : MonoBehaviour
{
	public float radius = 0.1f;
	public GameObject target;
	public bool wrecking = false;
	
	//the object underneath the ball
	public GameObject @object;
	
	public virtual void Start ()
	{
		// Update runs only while OnBlockSelected has enabled this same block.
		enabled = false;
	}
	
	public virtual void Update ()
	{
		if (!wrecking) {
			// The ray has no length limit, so any collider below counts.
			var hitInfo = Physics2D.Raycast (transform.position, -Vector2.up);
			if (hitInfo) {
				
				@object = hitInfo.collider.gameObject;
				
				// Blocks without BlockBody or of type Metal are recorded but not highlighted.
				var bb = (BlockBody)hitInfo.collider.gameObject.GetComponent("BlockBody");
				if (bb != null && bb.blockType != "Metal") {
					var anim = hitInfo.collider.gameObject.GetComponentsInChildren (typeof(Animator));
					
					foreach (Animator a in anim)
						a.SetTrigger ("hilite");
				}
			}
		}
	}
	
	public virtual void OnBlockSelected (BlockBody block)
	{
		if (gameObject == block.gameObject)
			enabled = true;
	}
	
	public virtual void OnBlockReturned (BlockBody block)
	{
		if (gameObject == block.gameObject)
			enabled = false;
	}

    public virtual IEnumerator WreckIt()
    {
        wrecking = true;
        ((Rigidbody2D)gameObject.GetComponent(typeof(Rigidbody2D))).isKinematic = true;
        // Parenting makes the kinematic ball follow the object it landed on.
        gameObject.transform.parent = @object.transform;
        target.SetActive(true);
        // @object must already hold an earlier Update hit.
        if (@object.tag == "Unstable")
        {
            ((ExplosiveBlock)@object.GetComponent(typeof(ExplosiveBlock))).Explode();
            yield return new WaitForSeconds(0.25f);
            Destroy(gameObject);
        }
        else
        {
            // Effects are gathered before the wait, so children added during it are skipped.
            var effects = @object.GetComponentsInChildren(typeof(BasicBlockEffect));
            yield return new WaitForSeconds(0.25f);
            foreach (BasicBlockEffect effect in effects)
            {
                effect.Target();
            }
        }
    }

    public virtual void OnDropped()
    {
        StartCoroutine_Auto(WreckIt());
        // StartCoroutine runs WreckIt up to its first yield before this line executes.
        GetComponent<Collider2D>().enabled = false;
    }

	public virtual void Main ()
	{
	}
}
