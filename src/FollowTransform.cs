using UnityEngine;

/// <summary>
/// Keeps this object at its target's position.
/// </summary>
public class FollowTransform : MonoBehaviour
{
    public Transform target;

    void LateUpdate()
    {
        if (target != null)
        {
            transform.position = target.position;
        }
    }
}
