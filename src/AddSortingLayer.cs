/*
 * Waits three seconds after Start, then adds a SortingLayerForNonSprites component to this object
 * and copies this component's sorting layer name and order onto it.
 */
using UnityEngine;
using System.Collections;

public class AddSortingLayer : MonoBehaviour {

	public int SortingOrder;
	public string SortingLayerName = "Default";

	// Use this for initialization
	void Start () {
		StartCoroutine(WaitToAddLayer());
	}
	
	IEnumerator WaitToAddLayer()
	{
		yield return new WaitForSeconds(3f);
		SortingLayerForNonSprites layerScript = gameObject.AddComponent<SortingLayerForNonSprites>();
		layerScript.SortingLayerName = SortingLayerName;
		layerScript.SortingOrder = SortingOrder;
	}
}
