using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Has no behaviour of its own.
/// </summary>
public class GraphicIgnoreRaycast : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
