/*
 * Deactivates its own object a fixed scaled time after each enable.
 */
using UnityEngine;
using System.Collections;

public class DisableTimer : MonoBehaviour
{
  // Time until deactivation in seconds
  public float timer = 10f;

  private void OnEnable()
  {
    // Deactivating the object stops its coroutines, so each time it is enabled again the countdown
    // starts over with the full timer.
    StartCoroutine(Countdown());
  }

  private IEnumerator Countdown()
  {
    yield return new WaitForSeconds(timer);

    gameObject.SetActive(false);
  }
}
