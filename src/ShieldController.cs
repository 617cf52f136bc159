/*
 * Plays a shield's animations and destroys objects on the chosen layers that enter its trigger.
 * Each such hit plays a sound and destroys the object. Unless OnDeactivate has been called, it
 * also spawns an explosion there and plays Shield Hit.
 */
using UnityEngine;


[RequireComponent(typeof(CircleCollider2D))]
[RequireComponent(typeof(Animator))]
public class ShieldController : MonoBehaviour
{
    [SerializeField]
    private int m_hp;
    [SerializeField]
    private int m_numHits = 4;
	public AudioClip MeteorExplosionSound;

    [SerializeField]
    private LayerMask m_layer;

	public float MeteorExplosionSoundVolume=1f;

    #region Cached components

    private CircleCollider2D m_collider;
    private Animator m_animator;

    #endregion

    void Awake()
    {
        m_animator = GetComponent<Animator>();
    }

    // Update is called once per frame
	void Update ()
	{
	}

	public GameObject MeteorHitExplosion;

	private void OnEnable() 
	{
		// Enabling the shield again restarts it and clears any earlier deactivation.
		m_animator.Play("Shield Activated");
		_Deactivating = false;
	}

    private void OnTriggerEnter2D(Collider2D coll)
    {
        // Tests the collider's layer bit against the mask; layer 9, for example, is the bit value
        // 512.
        if (0 != ((1 << coll.gameObject.layer) & m_layer.value))
        {
			SoundManager.Instance.PlaySoundClip(MeteorExplosionSound, MeteorExplosionSoundVolume);
			// Destroy takes effect after this frame, so the object's position can still be read
			// below.
			Destroy(coll.gameObject);
            if (!_Deactivating) 
			{
				// Only for activated ones..
				Instantiate(MeteorHitExplosion, coll.gameObject.transform.position, Quaternion.identity);

				m_animator.Play("Shield Hit");
			}
        }
    }

	private bool _Deactivating = false;

	public void OnDeactivate() 
	{
		_Deactivating = true;
		m_animator.Play("Shield Destroyed");
	}
}
