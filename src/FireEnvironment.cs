using System;
using UnityEngine;

[System.Serializable]
public class FireEnvironment : MonoBehaviour {
	
	public float radius = 1;
	public object timeSave;
	public float spreadTimer = 7;
	
	public bool isBase;
	
	
	void Start (){
		// This sets up the same burn child as FireBlock.
		GameObject fire = Resources.Load("burn") as GameObject;
		GameObject me =  Instantiate(fire,transform.position,transform.rotation) as GameObject;
		me.transform.parent = gameObject.transform;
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
		Vector2 sphere = transform.position;
		Collider2D[] colliders2D = Physics2D.OverlapCircleAll(sphere,radius);
		System.Collections.Generic.List<Collider2D> l = new System.Collections.Generic.List<Collider2D>();
		foreach(Collider2D c in colliders2D){
			l.Add(c);
		}
		spreadTimer = (float)timeSave;
		while(l.Count!=0){
			int myI = UnityEngine.Random.Range(0,l.Count);
			Collider2D newC = l[myI];
			if(newC && newC.GetComponent<Rigidbody2D>() && newC.GetComponent<Rigidbody2D>().isKinematic == false && newC.tag != "Metal"){
				var water = newC.GetComponent("WaterBlock") as Component;
				if(water == null){
					var test = newC.GetComponent("FireBlock") as Component;
					if(test == null){
						// Neighbours catch fire as FireBlock, so they do burn out.
						newC.gameObject.AddComponent<FireBlock>();
						break;
					}
				}	
			}
			l.RemoveAt(myI);
		}
	}
	
	
	public virtual void Main (){}
}
