/*
 * Activates the conveyor at Start unless a FizzieMenu object exists.
 */
using UnityEngine;

public class BlockSpawner : MonoBehaviour {

	public GameObject ConveyorObject;

	void Start () 
	{
	    if(GameObject.Find("FizzieMenu") == null)
	    {
	        ConveyorObject.SetActive(true);
	    }
	}
}
