using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public partial class Wind : MonoBehaviour {
	public float power = 10f; //power multiplier of the wind
	public float waitTime = 5f; //time between pushes
	public float pushTime = 5f;//numer of seconds between waitTime and the shutoff time
	public GameObject effect; //particle effect to be referenced
	public bool blowing; //if the wind is currently turned on
	
	public bool vertical= false;

	// Use this for initialization
	public virtual void Start () {
		// The first gust comes after 1 s, then every waitTime seconds. Each gust lasts pushTime
		// seconds.
		InvokeRepeating("Blow", 1, waitTime);
	}

	//begin pushing
	public virtual void Blow ()
	{
		blowing = true;
		((ParticleSystem) effect.GetComponent(typeof(ParticleSystem))).enableEmission = true;
		StartCoroutine(SwitchOff());

	}

	//stop blowing after pushTime
	public virtual IEnumerator SwitchOff () {
		yield return new WaitForSeconds(pushTime);
		((ParticleSystem) effect.GetComponent(typeof(ParticleSystem))).enableEmission = false;
		blowing = false;
	}
	
	//if something is within range of the wind, and the wind is blowing, push
	public virtual void OnTriggerStay2D(Collider2D thing){
		// The force is added on every physics step while the body stays in the trigger, so the
		// push builds up over time.
		if (blowing == true && thing && thing.GetComponent<Rigidbody2D>() && !thing.GetComponent<Rigidbody2D>().isKinematic){
			if (vertical == true)
				thing.GetComponent<Rigidbody2D>().AddForce(Vector2.up * power);
			else 
				thing.GetComponent<Rigidbody2D>().AddForce(Vector2.right * power);
		}
	}

}
