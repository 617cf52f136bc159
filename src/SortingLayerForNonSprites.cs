/*
 * On Start, copies the set sorting layer and order onto this object's MeshRenderer or, only if it
 * has none, onto its LineRenderer. An object with neither renderer is left unchanged.
 */
using UnityEngine;

public class SortingLayerForNonSprites : MonoBehaviour {

    public int SortingOrder;
    public string SortingLayerName = "Default";
	// Use this for initialization
	void Start () {
	
        if(gameObject.GetComponent<MeshRenderer>())
        {
            gameObject.GetComponent<MeshRenderer>().sortingLayerName = SortingLayerName;
            gameObject.GetComponent<MeshRenderer>().sortingOrder = SortingOrder;
        }
        else if(gameObject.GetComponent<LineRenderer>())
        {
            gameObject.GetComponent<LineRenderer>().sortingLayerName = SortingLayerName;
            gameObject.GetComponent<LineRenderer>().sortingOrder = SortingOrder;
        }

	}
}
