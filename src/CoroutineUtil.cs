/*
 * Coroutine helpers for waiting, per-frame polling and delayed callbacks, each meant to be passed
 * to StartCoroutine.
 */
using System.Collections;

public static class CoroutineUtil
{
  public static IEnumerator WaitForRealSeconds(float time)
  {
    // Uses realtimeSinceStartup, so the wait still ends when Time.timeScale is 0, for example
    // during a pause.
    float start = UnityEngine.Time.realtimeSinceStartup;
    while (UnityEngine.Time.realtimeSinceStartup < start + time)
    {
      yield return null;
    }
  }

  public static IEnumerator WaitForSecondsUpdate(float time, System.Func<bool> callback)
  {
    float timer = time;
    // The callback runs once per frame and can end the wait early by returning false. With a time
    // of 0 or less, the loop never runs and the callback is never called.
    while (timer > 0f)
    {
      timer -= UnityEngine.Time.deltaTime;

      if (!callback()) {
        break;
      }

      yield return null;
    }
  }

  public static IEnumerator WaitForSecondsUpdateTime(float time, System.Func<float, bool> callback)
  {
    float timer = time;
    while (timer > 0f)
    {
      timer -= UnityEngine.Time.deltaTime;

      // Receives the remaining time after this frame's decrement. That value can be negative on
      // the last frame, for example -0.05 for a time of 0.05 with a frame of 0.1.
      if (!callback(timer)) {
        break;
      }

      yield return null;
    }
  }

  public static IEnumerator WaitForSecondsUpdate(float waitTime, float totalTimeout, System.Func<bool> predicate)
  {
    float timer = 0f;
    // For example, with waitTime 5 and totalTimeout 2, a false predicate at 1 second is ignored.
    // From 2 seconds on, a false predicate ends the wait, and after 5 seconds the wait ends
    // regardless.
    while (timer < waitTime)
    {
      timer += UnityEngine.Time.deltaTime;

      // A false from the predicate only ends the wait once totalTimeout has passed.
      if (!predicate() && timer >= totalTimeout) {
        break;
      }

      yield return null;
    }
  }

  public static IEnumerator CallAfterSeconds(float time, System.Action callback)
  {
    // Scaled time, so the callback is delayed while timeScale is 0. CallAfterRealSeconds is the
    // unscaled counterpart.
    yield return new UnityEngine.WaitForSeconds(time);

    callback();
  }

  public static IEnumerator CallAfterRealSeconds(float time, System.Action callback)
  {
    float start = UnityEngine.Time.realtimeSinceStartup;
    while (UnityEngine.Time.realtimeSinceStartup < start + time)
    {
      yield return null;
    }

    callback();
  }
}
