/*
 * Scales the art object to 1.05 while the pointer is over this object's collider, and back to 1
 * when the pointer leaves.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FrontEndMouseOver : MonoBehaviour {
	
	public GameObject art;
	
	void Start (){
	
	}
	
	public virtual void OnMouseOver (){
		Debug.Log("yo");
		art.transform.localScale = new Vector3(1.05f,1.05f,1.05f);
	}
	
	public virtual void OnMouseExit (){
		Debug.Log("seeya!");
		art.transform.localScale = new Vector3(1,1,1);
	}
	
	public virtual void Main (){}
}
