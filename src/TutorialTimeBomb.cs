/*
 * Scripts a timed tutorial with two time-bomb blocks: both warn, a hand briefly appears as if
 * tapping, the second block runs its tapped response, and the first explodes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public partial class TutorialTimeBomb : MonoBehaviour {

	public GameObject block1;
	public GameObject block2;
	public GameObject hand;

	// Use this for initialization
	public virtual IEnumerator Start () {
		hand.SetActive(false);
		TimeBomb fuse = (TimeBomb) block1.GetComponent(typeof(TimeBomb));
		TimeBomb fuse2 = (TimeBomb) block2.GetComponent(typeof(TimeBomb));

		yield return new WaitForSeconds(1.2f);
		fuse.Warn();
		fuse2.Warn();

		yield return new WaitForSeconds(1.5f);
		hand.SetActive(true);

		yield return new WaitForSeconds(.4f);
		hand.SetActive(false);
		// The tap runs as its own coroutine, so the half-second wait before the first block
		// explodes runs alongside it.
		StartCoroutine( fuse2.OnTapped());

		yield return new WaitForSeconds(.5f);
		fuse.Explode();


	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
