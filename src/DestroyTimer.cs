using UnityEngine;
using System.Collections;

public class DestroyTimer : MonoBehaviour
{
  // Whether or not to use the real-world time, ignore the game's timescale
  public bool realtime = false;
  // Time until destruction in seconds
  public float timer = 10f;

  /// <summary>
  /// Subclasses overriding Start must call this base, or the countdown never starts.
  /// </summary>
  protected virtual void Start()
  {
    StartCoroutine(Countdown());
  }

  private IEnumerator Countdown()
  {
    // Realtime waits ignore Time.timeScale, so a paused game still destroys on time.
    if (realtime) yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(timer));
    else yield return new WaitForSeconds(timer);

    Destroy(gameObject);
  }
}
