using UnityEngine;

/// <summary>
/// What a wreckable block does when a wrecking ball lands on it: Target bursts the block into its
/// effect and removes it, the ball that rests on it included.
/// </summary>
[System.Serializable]
public class BasicBlockEffect : MonoBehaviour {

	public GameObject effect;

	public void Target () {
		if (effect != null) {
			Instantiate(effect, transform.position, transform.rotation);
		}
		Destroy(gameObject);
	}
}
