/*
 * When DoOnTrigger accepts a collider, this component destroys the object that entered the
 * trigger, not its own.
 */
using UnityEngine;

public class DestroyOtherOnTrigger : DoOnTrigger
{
  protected override void Triggered(GameObject triggerer)
  {
    Debug.Log("TRIGGER");
    Destroy(triggerer);
  }
}
