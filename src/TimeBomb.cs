using System.Collections;
using UnityEngine;

/// <summary>
/// The time bomb of the hazard demos. Warn shows the warning, a tap (run as a coroutine) calms it
/// back to idle, and Explode blasts the bodies around it as DetonateBlock does, then removes it.
/// </summary>
[System.Serializable]
public class TimeBomb : MonoBehaviour {

	public float radius = 5.0f;
	public float power = 10.0f;
	public float upForce = 10.0f;
	public float reliefTime = 0.5f;
	public GameObject boom;

	public void Warn () {
		GetComponent<Animator>().Play("warn");
	}

	public IEnumerator OnTapped () {
		Animator anim = GetComponent<Animator>();
		anim.Play("relief");
		yield return new WaitForSeconds(reliefTime);
		anim.Play("idle");
	}

	public void Explode () {
		Vector2 explosionPos = transform.position;
		foreach (Collider2D hit in Physics2D.OverlapCircleAll(explosionPos, radius)) {
			Rigidbody2D body = hit.GetComponent<Rigidbody2D>();
			if (body != null && hit.gameObject != gameObject) {
				Vector2 direction = transform.position - hit.transform.position;
				body.AddForceAtPosition(-direction * (power*100), explosionPos);
				body.AddForce(Vector2.up * (upForce*100));
			}
		}
		Instantiate(boom, transform.position, transform.rotation);
		Destroy(gameObject);
	}
}
