/*
 * When triggered, turns off every 2D and 3D collider on the listed objects and their descendants.
 */
using UnityEngine;

public class DisableTriggerOnTrigger : DoOnTrigger
{
  [SerializeField]
  private GameObject[] m_objects;

  protected override void Triggered(GameObject triggerer)
  {
    foreach (GameObject obj in m_objects) {
      // GetComponentsInChildren skips inactive children by default, so colliders on children that
      // are inactive at this moment stay enabled.
      Collider2D[] cols = obj.GetComponentsInChildren<Collider2D>();
      foreach (Collider2D col in cols) {
        col.enabled = false;
      }
      Collider[] colsBis = obj.GetComponentsInChildren<Collider>();
      foreach (Collider col in colsBis) {
        col.enabled = false;
      }
    }
  }
}
