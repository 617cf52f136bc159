/*
 * Plays a fixed, timed tutorial demonstration once at start: two animated blocks warn, a hand
 * briefly appears as if tapping, then the second block calms while the first rages and the shaker
 * object shakes, before both settle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public partial class TutorialRageBlock : MonoBehaviour {

	public GameObject block1;
	public GameObject block2;
	public GameObject shaker;
	public GameObject hand;

	// Use this for initialization
	public virtual IEnumerator Start () {
		hand.SetActive(false);

		Animator one = (Animator) block1.GetComponent(typeof(Animator));
		one.Play("idle");

		Animator two = (Animator) block2.GetComponent(typeof(Animator));
		two.Play("idle");

		// Unity runs an IEnumerator Start as a coroutine, so these waits pace the demonstration,
		// which lasts 5.45 seconds in all (1.2 + 1.5 + 0.4 + 0.5 + 1.35 + 0.5).
		yield return new WaitForSeconds(1.2f);
		one.Play("warn");
		two.Play("warn");

		yield return new WaitForSeconds(1.5f);
		hand.SetActive(true);

		yield return new WaitForSeconds(.4f);
		hand.SetActive(false);

		two.Play("relief");
		yield return new WaitForSeconds(.5f);
		one.Play("rage");
		iTweenEvent.GetEvent(shaker, "shake").Play();

		yield return new WaitForSeconds(1.35f);
		one.Play("relief");
		yield return new WaitForSeconds(.5f);
		one.Play("idle");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
