using UnityEngine;
using System.Collections.Generic;

public static class MonoBehaviourEx
{
  /// <summary>
  /// Returns null for a root object even if it has T itself. Otherwise GetComponentInParent checks
  /// the object's own components first.
  /// </summary>
  public static T FindComponentInAncestor<T>(this MonoBehaviour bhv)
    where T : MonoBehaviour
  {
    if (bhv.transform.parent == null)
    {
      return null;
    }
    
    var parent = bhv.GetComponentInParent<T>();
    if (null != parent)
    {
      return parent;
    }

    return null;
  }
  
  /// <summary>
  /// Searches descendants only, never the behaviour's own object.
  /// </summary>
  public static T FindComponent<T>(this MonoBehaviour bhv) where T : MonoBehaviour
  {
    return FindComponentInChildren<T>(bhv.transform);
  }

  // Go through ALL children - if you want to look deeper into the hierarchy for a
  // component, use the below function FindComponentInChildren
  public static T FindComponentInChildren<T>(this GameObject obj) where T : MonoBehaviour
  {
    return FindComponentInChildren<T>(obj.transform);
  }
  /// <summary>
  /// Depth-first: a child's whole subtree is searched before its next sibling. Iterating the
  /// transform includes inactive children, unlike GetComponentInChildren.
  /// </summary>
  public static T FindComponentInChildren<T>(Transform xform) where T : MonoBehaviour
  {
    foreach (Transform child in xform)
    {
      var component = child.GetComponent<T>();

      if (null != component)
      {
        return component;
      }

      // Recursively call this function on the child to go through its children too
      var childpass = FindComponentInChildren<T>(child);

      if (null != childpass)
      {
        return childpass;
      }
    }

    // If we made it through all children and didn't find it, return null
    return null;
  }

  // Go through ALL children - if you want to look deeper into the hierarchy for a
  // component, use the below function FindComponentInChildren
  public static List<T> FindComponentsInChildren<T>(this GameObject obj) where T : MonoBehaviour
  {
    List<T> list = new List<T>();
    return FindComponentsInChildren<T>(obj.transform, list);
  }
  public static List<T> FindComponentsInChildren<T>(this MonoBehaviour bhv) where T : MonoBehaviour
  {
    List<T> list = new List<T>();
    return FindComponentsInChildren<T>(bhv.transform, list);
  }
  /// <summary>
  /// Appends to the given list and returns that same list, in depth-first order. xform itself is
  /// not checked.
  /// </summary>
  public static List<T> FindComponentsInChildren<T>(Transform xform, List<T> list) where T : MonoBehaviour
  {
    foreach (Transform child in xform)
    {
      var component = child.GetComponent<T>();

      if (null != component)
      {
        list.Add(component);
      }

      // Recursively call this function on the child to go through its children too
      FindComponentsInChildren<T>(child, list);
    }

    return list;
  }
}
