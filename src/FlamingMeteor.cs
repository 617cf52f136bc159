/*
 * Sets fire to the first dynamic, non-Metal body it hits that has neither a WaterBlock nor a
 * FireBlock, by adding a FireBlock to it. The meteor is destroyed only then, and any other hit
 * leaves it in place.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FlamingMeteor : MonoBehaviour {
	
	public virtual void OnCollisionEnter2D ( Collision2D  thing   ){
		if(thing!=null && thing.gameObject.GetComponent<Rigidbody2D>()){
			if(thing.gameObject.GetComponent<Rigidbody2D>().isKinematic == false && thing.gameObject.tag != "Metal"){
				var water = thing.gameObject.GetComponent("WaterBlock") as Component;
				if(water == null){
					var burning = thing.gameObject.GetComponent("FireBlock") as Component;
					if(burning == null){
						thing.gameObject.AddComponent<FireBlock>();
						Destroy(gameObject);
					}
				}	
			}
		}
	}
	
	public virtual void Main (){}
}
