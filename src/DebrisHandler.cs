/*
 * Plays a collision sound when a 2D collision is fast enough, then blocks further plays until the
 * clip has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DebrisHandler : MonoBehaviour {

    public AudioClip CollideSound;
    public float VelocityToTriggerSound = 10;
    bool _PlayingCollideSound = false;

    public void OnCollisionEnter2D(Collision2D coll)
    {
        if (!_PlayingCollideSound)
        {
            bool _PlaySound = false;        // just a check to see if we should play the sound:
            // Only a body that has its own Rigidbody2D is considered; the sound fires if either
            // that body or this object's body moves faster than VelocityToTriggerSound.
            if (coll.gameObject.GetComponent<Rigidbody2D>())
            {
                Rigidbody2D _Rigidbody = coll.gameObject.GetComponent<Rigidbody2D>();
                if (_Rigidbody.velocity.magnitude > VelocityToTriggerSound)
                {
                    _PlaySound = true;
                }
                else if (GetComponent<Rigidbody2D>().velocity.magnitude > VelocityToTriggerSound)
                {
                    _PlaySound = true;
                }
            }
            if (_PlaySound)
            {
                SoundManager.Instance.PlaySoundClip(CollideSound, 1.0f);
                // Set before the coroutine starts, so collisions during the clip's length are
                // ignored.
                _PlayingCollideSound = true;
                StartCoroutine(WaitForSound());
            }
        }
    }

    IEnumerator WaitForSound()
    {
        yield return new WaitForSeconds(CollideSound.length);
        _PlayingCollideSound = false;
    }
}
