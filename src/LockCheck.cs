/*
 * Removes its game object once the fizzie fountain is unlocked.
 */
using UnityEngine;

public class LockCheck : MonoBehaviour {
	
    // Use this for initialization
	void Start ()
    {
        if(SaveManager.GetFizzieFountainUnlock())
        {
            Destroy(gameObject);
        }
    }
}
