/*
 * Base for trigger reactions. It filters enter events, 2D or 3D, by layer and passes the entering
 * object to the overridable Triggered method.
 */
using UnityEngine;

public class DoOnTrigger : MonoBehaviour
{
  public LayerMask layers;

  public bool triggerOnce;

  private void OnTriggerEnter2D(Collider2D coll)
  {
    // Shift binds tighter than &, so this tests the object's layer bit in the mask. For example,
    // layer 8 gives 256, which passes only if bit 8 of the mask is set.
    if ((1 << coll.gameObject.layer & layers.value) == 0) {
      return;
    }

    Triggered(coll.gameObject);
    if (triggerOnce) {
      // Removes only this component, not the game object, so later enter events are not handled.
      Destroy(this);
    }
  }

  private void OnTriggerEnter(Collider coll)
  {
    if ((1 << coll.gameObject.layer & layers.value) == 0) {
      return;
    }

    Triggered(coll.gameObject);
    if (triggerOnce) {
      Destroy(this);
    }
  }

  protected virtual void Triggered(GameObject triggerer)
  {
  }
}
