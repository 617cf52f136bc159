/*
 * Keeps a fire source burning that, every spreadTimer seconds, tries to set one nearby body
 * alight. Start attaches the flame child and saves the interval in timeSave. Update counts down
 * and calls Spread, which resets the timer from timeSave and then tries neighbours in random
 * order.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FireEnvironment : MonoBehaviour {
	
	public float radius = 1;
	/// <summary>
	/// Holds spreadTimer boxed as a float by Start. Spread unboxes it, so Start must run before the
	/// first spread.
	/// </summary>
	public object timeSave;
	public float spreadTimer = 7;
	
	public bool isBase;
	
	
	void Start (){
		// This sets up the same burn child as FireBlock.
		GameObject fire = Resources.Load("burn") as GameObject;
		GameObject flame =  Instantiate(fire,transform.position,transform.rotation) as GameObject;
		flame.transform.parent = gameObject.transform;
		timeSave = spreadTimer;
	}
	
	void Update (){
		// Unlike FireBlock, this ignores its own rigidbody and never burns out.
		if(spreadTimer>0){
			spreadTimer -= Time.deltaTime;
			if(spreadTimer<=0){
				Spread();
			}
		}
	}
	
	public virtual void Spread (){
		Vector2 objectPos = transform.position;
		Collider2D[] colliders2D = Physics2D.OverlapCircleAll(objectPos,radius);
		System.Collections.Generic.List<Collider2D> neighbours = new System.Collections.Generic.List<Collider2D>();
		foreach(Collider2D c in colliders2D){
			neighbours.Add(c);
		}
		// The reset comes before the search, so the next attempt follows a full interval, 7
		// seconds by default, even when nothing ignites.
		spreadTimer = (float)timeSave;
		while(neighbours.Count!=0){
			// The integer Range excludes its maximum, so the index always falls within the list.
			int index = UnityEngine.Random.Range(0,neighbours.Count);
			Collider2D neighbour = neighbours[index];
			if(neighbour && neighbour.GetComponent<Rigidbody2D>() && neighbour.GetComponent<Rigidbody2D>().isKinematic == false && neighbour.tag != "Metal"){
				var water = neighbour.GetComponent("WaterBlock") as Component;
				if(water == null){
					var burning = neighbour.GetComponent("FireBlock") as Component;
					if(burning == null){
						// Neighbours catch fire as FireBlock, so they do burn out.
						neighbour.gameObject.AddComponent<FireBlock>();
						break;
					}
				}	
			}
			// Each rejected neighbour is removed, so the loop ends once every found collider has
			// been tried.
			neighbours.RemoveAt(index);
		}
	}
	
	
	public virtual void Main (){}
}
