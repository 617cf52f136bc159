/*
 * Makes a cow's mouth trigger eat a dynamic body it touches. Entering stops the CowMove on
 * cowBody, and staying counts eatTimer down while the effect emits particles. At zero, every
 * CowEat releases that collider before it is destroyed. Releasing resets the timer, stops emission
 * and starts the cow moving again.
 */
using UnityEngine;

[System.Serializable]
public class CowEat : MonoBehaviour {
	
	public float eatTimer = 5;
	/// <summary>
	/// Holds the inspector value of eatTimer, saved in Start, so that EatTimerReset can restore it.
	/// </summary>
	public float eatTimerSave;
	
	public GameObject cowBody;
	public GameObject effect;
	
	public Collider2D eating;
	
	void Start () {
		eatTimerSave = eatTimer;
	}
	
	public virtual void OnTriggerEnter2D ( Collider2D  coll   ){
		if(coll.GetComponent<Rigidbody2D>().isKinematic == false){
			eating = coll;
			cowBody.GetComponent<CowMove>().Stop();
		}
	}
	
	public virtual void OnTriggerStay2D ( Collider2D  coll   ){
		// Only the collider recorded on entry is eaten, so a second body overlapping at the same
		// time does not run the timer.
		if(eating==coll){
			if(coll.GetComponent<Rigidbody2D>().isKinematic == false){
				if(eatTimer>0){
					eatTimer -= Time.deltaTime;
					effect.GetComponent<ParticleSystem>().enableEmission = true;
				}
				if(eatTimer<=0){
					StopAllEating(coll);
					Destroy(coll.gameObject);
					EatTimerReset();
				}
			}
		}
	}
	
	public virtual void StopAllEating ( Collider2D  coll   ){
		CowEat[] eaters  =  FindObjectsOfType(typeof(CowEat)) as CowEat[];
		foreach(CowEat eat in eaters){
			eat.StopEating(coll);
		}
	}
	
	public virtual void StopEating ( Collider2D  coll   ){
		if(eating==coll){
			eating =  null ;
			DropIt();
			cowBody.GetComponent<CowMove>().Go();
		}
	}
	
	public virtual void DropIt (){
		EatTimerReset();
		effect.GetComponent<ParticleSystem>().enableEmission = false;
	}
	
	public virtual void EatTimerReset (){
		eatTimer = eatTimerSave;
	}
	public virtual void Main (){}
}
