/*
 * Fires copies of bulletPrefab from this object's position at random intervals. A coroutine waits
 * a random time between fireMin and fireMax, then plays the warning sound and animation and spawns
 * a spinning bullet whose velocity is drawn from the min/max ranges. After each shot it draws the
 * next delay and the next velocities.
 */
using UnityEngine;
using System.Collections;

public class Barrage : MonoBehaviour {

	public Transform bulletPrefab;

    private float bulletVelocityX = 20f;
    public float bulletVelocityXmin = 20f;
    public float bulletVelocityXmax = 20f;

    private float bulletVelocityY = 20f;
    public float bulletVelocityYmin = 20f;
    public float bulletVelocityYmax = 20f;

    public float fireMin = 1f;
    public float fireMax = 3f;
	public float waitRange;

    AudioSource _WarnSound;

	public float WarnSoundVolume = 1f;

	// Use this for initialization
	void Start ()
	{
		_WarnSound = GetComponentInChildren<AudioSource>();

	    waitRange = Random.Range(fireMin, fireMax);
		// The coroutine yields before its first shot, so the velocities set just after this call
		// are already in place when Shoot runs.
		StartCoroutine(Prime ());
        bulletVelocityX = (Random.Range (bulletVelocityXmin, bulletVelocityXmax));
        bulletVelocityY = (Random.Range (bulletVelocityYmin, bulletVelocityYmax));
	}
	
	IEnumerator Prime ()
	{
		while(true)
		{
			yield return new WaitForSeconds (waitRange);

			Shoot ();

            waitRange = Random.Range(fireMin, fireMax);
            bulletVelocityX = (Random.Range (bulletVelocityXmin, bulletVelocityXmax));
            bulletVelocityY = (Random.Range (bulletVelocityYmin, bulletVelocityYmax));
		}
	}

	public void Shoot ()
	{
       SoundManager.Instance.PlaySoundOnce(_WarnSound, WarnSoundVolume);

        GetComponent<Animator>().Play("WarnAnim");

        Transform bullet = Instantiate(bulletPrefab);
        bullet.position = transform.position;
        // With the defaults, where min and max are both 20, every bullet flies at (20, 20).
        bullet.GetComponent<Rigidbody2D>().velocity = new Vector2(bulletVelocityX, bulletVelocityY);
        // The spin is a fixed torque of 5000, whatever the bullet's speed.
        bullet.GetComponent<Rigidbody2D>().AddTorque(5000f);
	}
}
