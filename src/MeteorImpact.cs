using UnityEngine;

/// <summary>
/// Both Start and Update are empty, so this component has no behaviour.
/// </summary>
public class MeteorImpact : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
