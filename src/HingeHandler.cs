using UnityEngine;
using System.Collections;

public class HingeHandler : MonoBehaviour 
{
    Rigidbody2D _RigidBody;
    public AudioSource RotateSound;
    public float SoundThreshold = 5.0f;
    bool _SoundIsPlaying = false;
    float _OldAngularVelocity = 0;
	// Use this for initialization
	void Start () 
    {
        if (gameObject.GetComponent<Rigidbody2D>())
        {
            _RigidBody = gameObject.GetComponent<Rigidbody2D>();
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Triggers on a spike: |ω| was under 2 last frame and is above SoundThreshold now. The
        // sound does not retrigger while it is still playing.
        if (Mathf.Abs(_OldAngularVelocity) < 2 && Mathf.Abs(_RigidBody.angularVelocity) > SoundThreshold && !_SoundIsPlaying)         // find a spike in the difference of angular velocity:
        {
            _SoundIsPlaying = true;
            SoundManager.Instance.PlaySoundOnce(RotateSound, 1.0f);
            StartCoroutine(WaitTillEndOfSound());
        }
        _OldAngularVelocity = _RigidBody.angularVelocity;    // this needs to be saved at EVERY update call
	}

    IEnumerator WaitTillEndOfSound()
    {
        yield return new WaitForSeconds(RotateSound.clip.length);
        _SoundIsPlaying = false;
    }
}
