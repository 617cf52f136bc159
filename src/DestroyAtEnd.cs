/*
 * Provides one call that destroys the GameObject this component is on.
 */
using UnityEngine;

public class DestroyAtEnd : MonoBehaviour {

    public void DestroyMe() {
        Destroy(gameObject);
    }
}
