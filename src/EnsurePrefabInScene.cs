/*
 * On Awake, creates the prefab if no object of the named type is already loaded, so one instance
 * of that type exists.
 */
using UnityEngine;
using System;

public class EnsurePrefabInScene : MonoBehaviour
{
  [SerializeField]
  private string m_requiredType;

  [SerializeField]
  private GameObject m_prefab;

  private void Awake()
  {
    // Type.GetType needs a name it can resolve, usually assembly-qualified unless the type is in
    // the calling assembly. FindObjectOfType only finds active objects.
    var component = UnityEngine.Object.FindObjectOfType(Type.GetType(m_requiredType));
    if (component == null)
    {
      Instantiate(m_prefab);
    }
  }
}
