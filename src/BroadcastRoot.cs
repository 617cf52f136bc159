/*
 * Keeps a static list of every live BroadcastRoot, so a message can reach all of their hierarchies
 * at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class BroadcastRoot : MonoBehaviour
{
  private static List<BroadcastRoot> s_instances = new List<BroadcastRoot>();

  public static void BroadcastMessageToAll(string methodName, object parameter=null)
  {
    foreach (BroadcastRoot root in s_instances) {
      // BroadcastMessage reaches the root object and its children. DontRequireReceiver lets
      // objects without a matching method be skipped silently.
      root.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
    }
  }

  private void Awake()
  {
    // Registering in Awake and removing in OnDestroy keeps the list limited to instances that have
    // not been destroyed.
    s_instances.Add(this);
  }

  private void OnDestroy()
  {
    s_instances.Remove(this);
  }
}
