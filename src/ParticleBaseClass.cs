using UnityEngine;

/// <summary>
/// One UI bubble of a CustomParticleSystem: it drifts by its velocity, in units per second.
/// </summary>
public class ParticleBaseClass : MonoBehaviour
{
    public float VelocityX;
    public float VelocityY;

    void Update()
    {
        transform.localPosition += new Vector3(VelocityX, VelocityY, 0f) * Time.deltaTime;
    }
}
