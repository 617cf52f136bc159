/*
 * When DoOnTrigger accepts a collider, this component destroys the object it is attached to.
 */
using UnityEngine;

public class DestroyOnTrigger : DoOnTrigger
{
  protected override void Triggered(GameObject obj)
  {
    Destroy(gameObject);
  }
}
