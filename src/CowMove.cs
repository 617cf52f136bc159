/*
 * Runs a cow that walks in on its iTween "mooveIn" event after a random wait, and that can be
 * shooed by touch or splatted by a dynamic body. TimePick waits between appearTimerMin and
 * appearTimerMax seconds and then calls Go, while CowEat calls Stop and Go around eating. A splat
 * spawns the splat object, moves the cow home, drops any food and starts TimePick again after 3
 * seconds.
 */
using System;
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CowMove : InputResponder {
	
	public float appearTimerMin = 5;
	public float appearTimerMax = 5;
	public float appearTimer = 5;
	public GameObject cow;
	public GameObject cowMouth;
	public GameObject splat;
	
	void Start (){
		StartCoroutine(TimePick());
	}
	
	public virtual IEnumerator  TimePick (){
		appearTimer = UnityEngine.Random.Range(appearTimerMin,appearTimerMax);
		yield return new WaitForSeconds(appearTimer);
		Go();
		
	}
	
	void Update (){
	
	}
	
	public virtual void OnCollisionEnter2D ( Collision2D  coll   ){
		if(coll.rigidbody && coll.rigidbody.isKinematic == false){
			StartCoroutine(Splat());
		}
	}
	
	public virtual IEnumerator  Splat (){
		Instantiate(splat,cow.transform.position,cow.transform.rotation);
		iTweenEvent.GetEvent(cow,"mooveIn").Stop();
		gameObject.transform.localPosition = new Vector2(0,0);
		// While the collider is a trigger the cow passes through bodies, until Go makes it solid
		// again.
		GetComponent<Collider2D>().isTrigger = true;
		GetComponent<AudioSource>().Play();
		cowMouth.GetComponent<CowEat>().DropIt();
		yield return new WaitForSeconds(3);
		StartCoroutine(TimePick());
	}
	
	public virtual void Stop (){
		iTweenEvent.GetEvent(cow,"mooveIn").Stop();
	}
	
	public virtual void Go (){
		iTweenEvent.GetEvent(cow,"mooveIn").Play();
		GetComponent<Collider2D>().isTrigger = false;
	}
	
	public virtual void Reset (){
		gameObject.transform.localPosition = new Vector2(0,0);
		StartCoroutine(TimePick());
	}
	
	public override InputPassing OnTouchBegan ( InputTouch  touch )
	 {
		iTweenEvent.GetEvent(cow,"shoo").Play();
		cowMouth.GetComponent<CowEat>().DropIt();
		GetComponent<AudioSource>().Play();
		return InputPassing.Used;
	}
}
