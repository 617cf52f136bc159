/*
 * Counts the moving "Unstable" bodies that overlap this trigger and feeds that count to the body's
 * animator. It plays a sound on each entry and turns every eye toward such a body while it stays.
 * Nothing happens while the parent's body is kinematic.
 */
using UnityEngine;

[System.Serializable]
public partial class UnstableCharacter : MonoBehaviour {

	public string enterAnim;
	public string exitAnim;
	public GameObject body;
	public GameObject[] eyes;
	public bool triggered;
	public GameObject parent;
	/// <summary>
	/// Raised on each qualifying entry and lowered on each qualifying exit; the tests are made at
	/// separate times, so a body whose own or the parent's kinematic flag changes while it is
	/// inside is counted on one side only.
	/// </summary>
	public int counter;
	public float radius = 3.5f;
	public float checkRad = 1.5f;

	void Start () {
	}
	
	public virtual void OnTriggerEnter2D(Collider2D thing){
		if (!(parent.GetComponent<Rigidbody2D>().isKinematic) && thing.tag == "Unstable" && !thing.GetComponent<Rigidbody2D>().isKinematic){
			GetComponent<AudioSource>().Play();
			Anger ();
		}
	}


	// Increase agression level
	public virtual void Anger(){

		counter++;
		Animator animator = (Animator) body.GetComponent(typeof(Animator));
		// The animator reads the integer "count", so with two unstable bodies inside it receives
		// 2.
		animator.SetInteger("count", counter);
	}

	public virtual void OnTriggerStay2D(Collider2D thing){
		if (!(parent.GetComponent<Rigidbody2D>().isKinematic) && thing.tag == "Unstable" && !thing.GetComponent<Rigidbody2D>().isKinematic){
			Vector2 position;
			foreach (GameObject eye in eyes)
			{
				// position is a Vector2, so LookAt aims at the body's x and y with z set to 0.
				position = thing.transform.position;

				eye.transform.LookAt(position);
			}
		}
	}
		
	public virtual void OnTriggerExit2D(Collider2D thing){
		if (!(parent.GetComponent<Rigidbody2D>().isKinematic) && thing.tag == "Unstable" && !thing.GetComponent<Rigidbody2D>().isKinematic)
			Calm();
	}


	// Decrease agression level
	public virtual void Calm(){

		counter--;
		Animator animator = (Animator) body.GetComponent(typeof( Animator));
		animator.SetInteger("count", counter);
	}
	public virtual void OnDisable (){
	}
}
