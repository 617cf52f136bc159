using UnityEngine;

public class FixedRotation : MonoBehaviour {

    private Quaternion m_initialRotation;

	// Use this for initialization
	void Awake () {
        m_initialRotation = transform.rotation;
	}
	
	// Update is called once per frame
	void Update () {

        // Restores the world rotation captured in Awake, cancelling any parent rotation each
        // frame.
        transform.rotation = m_initialRotation;

	}
}
