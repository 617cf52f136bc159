using UnityEngine;

[System.Serializable]
public partial class VanishBlock : MonoBehaviour {

	public float myTimer = 5f;
	/// <summary>
	/// Holds the starting time as a boxed float, so it is always cast back to float.
	/// </summary>
	public object timeSave;
	public GameObject character;
	public GameObject effect;

	// Use this for initialization
	public virtual void Start () {
		timeSave = myTimer;
	}
	
	// Update is called once per frame
	public virtual void Update () {
		// The countdown runs only once the block is non-kinematic. With 5 s, the warning starts
		// about 2 s in.
		if (!GetComponent<Rigidbody2D>().isKinematic){
			MeterRun ();
			if (myTimer > 0) {
				myTimer -= Time.deltaTime;
				if (myTimer <= 3)
				//do some warning and user feedback
					Warn ();
			} 
		}		
			if (myTimer <= 0) {
				Rage ();
			}
	}

	// display the warning
	public virtual void Warn(){
		Animator animator = (Animator) character.GetComponent(typeof(Animator));
		animator.Play("warn");
	}

	// back to baseline if player changes mind
	public virtual void MeterRun(){
		// Exact equality holds only right after Start or a reset, before the first frame's
		// decrement.
		if ((myTimer == (float) timeSave)){
			Animator animator = (Animator) character.GetComponent(typeof(Animator));
			animator.Play("idle");
		}
	}
	
	// Set off the vanish timer
	public virtual void Rage(){
		Vanish ();
		// Destroy takes effect at the end of the frame, so this reset still runs.
		myTimer =  (float) timeSave;
	} 
		
	// If the player taps the block, restart the countdown
	public virtual void OnTapped(){
		GetComponent<AudioSource>().Play();
		myTimer = (float) timeSave;
		MeterRun();
	}

	// Vanish
	public virtual void Vanish(){
		Instantiate(effect, transform.position, transform.rotation);
		Destroy(gameObject);
	}

}
