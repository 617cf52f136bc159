/*
 * Sets the object on fire. Start attaches a child clone of the "burn" prefab, and while the
 * rigidbody is dynamic two timers run. Each time spreadTimer reaches zero, it restarts and Spread
 * tries to ignite one random neighbour within radius. When killTimer reaches zero, the object
 * explodes and is destroyed unless isBase is set. Douse removes the fire and its flame instead.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FireBlock : MonoBehaviour {
	
	public float radius = 1;
	/// <summary>
	/// Holds the boxed starting value of spreadTimer, which is cast back to float on every restart.
	/// </summary>
	public object timeSave;
	public float spreadTimer = 7;
	public float killTimer = 20;
	
	public bool isBase;
	
	
	void Start (){
		// The loaded prefab is cloned as a child. The child's name therefore ends in "(Clone)",
		// which Douse searches for.
		GameObject fire = Resources.Load("burn") as GameObject;
		GameObject flame =  Instantiate(fire,transform.position,transform.rotation) as GameObject;
		flame.transform.parent = gameObject.transform;
		timeSave = spreadTimer;
	}
	
	void Update (){
		if(GetComponent<Rigidbody2D>().isKinematic == false){
			if(spreadTimer>0){
				spreadTimer -= Time.deltaTime;
				if(spreadTimer<=0){
					Spread();
				}
			}
			if(killTimer>0){
				killTimer -= Time.deltaTime;
				if(killTimer<=0){
					Kill();
				}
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
		spreadTimer = (float)timeSave;
		// Draws neighbours at random without repeats. The first one that is dynamic, not tagged
		// "Metal" and has neither WaterBlock nor FireBlock gets a FireBlock, and the loop stops,
		// so at most one neighbour catches fire per spread.
		while(neighbours.Count!=0){
			int index = UnityEngine.Random.Range(0,neighbours.Count);
			Collider2D neighbour = neighbours[index];
			if(neighbour && neighbour.GetComponent<Rigidbody2D>() && neighbour.GetComponent<Rigidbody2D>().isKinematic == false && neighbour.tag != "Metal"){
				var water = neighbour.GetComponent("WaterBlock") as Component;
				if(water == null){
					var burning = neighbour.GetComponent("FireBlock") as Component;
					if(burning == null){
						neighbour.gameObject.AddComponent<FireBlock>();
						break;
					}
				}	
			}
			neighbours.RemoveAt(index);
		}
	}
	
	public virtual void Kill (){
		if(isBase==false){
			GameObject explode = Resources.Load("explode") as GameObject;
			Instantiate(explode,transform.position,transform.rotation);
			Destroy(gameObject);
		}
	}
	
	public virtual void Douse (){
		if(isBase==false){
			// Destroy removes only this component, at the end of the frame, so the flame lookup
			// below still runs.
			Destroy(this);
			Debug.Log("SPLOOSH");
			Transform child = gameObject.transform.Find("burn(Clone)");
			if(child){
				Destroy(child.gameObject);
			}
		}
	}
	
	
	public virtual void Main (){}
}
