/*
 * Counts myTimer down each frame and plays the warning sound once when the timer reaches warnTime.
 * At zero it plays the "move" iTween event on the base, and on both children when childObjects is
 * set. It then rewinds the timer from the value saved in Start, so the cycle repeats.
 */
using System;
using UnityEngine;

[System.Serializable]
public class EarthQuake : MonoBehaviour {
	
	public GameObject @base;
	public GameObject childA;
	public GameObject childB;
	public float myTimer = 5;
	public float warnTime = 5;
	public object timeSave;
	public bool childObjects;
	public bool warning;
	
	
	void Start (){
		timeSave = myTimer;
	}
	
	void Update (){
		if(myTimer>0){
			myTimer -= Time.deltaTime;
			if(myTimer<=warnTime){
				if(warning == false){
					Warn();
				}
			}
			if(myTimer<=0){
				Quake();
			}
		}
	}
	
	public virtual void Warn (){
		warning = true;
		GetComponent<AudioSource>().Play();
	}
	
	public virtual void Quake (){
		iTweenEvent.GetEvent(@base,"move").Play();
		if(childObjects){
			iTweenEvent.GetEvent(childA,"move").Play();
			iTweenEvent.GetEvent(childB,"move").Play();
		}
		myTimer = (float)timeSave;
		warning = false;
	}
	public virtual void Main (){}
}
