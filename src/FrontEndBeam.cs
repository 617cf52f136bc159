/*
 * Each frame sets the LineRenderer's two points to the world positions of the robot and the
 * target, so the beam follows both.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FrontEndBeam : MonoBehaviour {
	
	public Transform target;
	public Transform robot;
	
	void Start (){
	
	}
	
	void Update (){
		Vector3 start = robot.transform.TransformPoint(0, 0, 0);
		Vector3 end = target.transform.TransformPoint(0, 0, 0);
		(GetComponent(typeof(LineRenderer)) as LineRenderer).SetPosition(0, start);
		(GetComponent(typeof(LineRenderer)) as LineRenderer).SetPosition(1, end);
	}
	
	public virtual void Main (){}
}
