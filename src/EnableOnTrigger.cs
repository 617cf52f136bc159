/*
 * When triggered, sets enabled on each listed behaviour. Nothing here turns them off again.
 */
using UnityEngine;

public class EnableOnTrigger : DoOnTrigger
{
  [SerializeField]
  private MonoBehaviour[] m_behaviours;

  protected override void Triggered(GameObject obj)
  {
    foreach (MonoBehaviour behaviour in m_behaviours) {
      behaviour.enabled = true;
    }
  }
}
