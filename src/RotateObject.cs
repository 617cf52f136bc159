using UnityEngine;


public class RotateObject : MonoBehaviour
{
    public float _RotateSpeed = -2.5f;
	// Update is called once per frame
	void Update () 
    {
        // _RotateSpeed is in degrees per frame, so the turn rate follows the frame rate. Negative
        // values turn clockwise.
        transform.Rotate(new Vector3(0, 0, _RotateSpeed));
	}
}
