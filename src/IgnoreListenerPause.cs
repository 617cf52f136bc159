/*
 * Marks audio sources so they keep playing while AudioListener.pause is true.
 */
using UnityEngine;

public class IgnoreListenerPause : MonoBehaviour
{
  [SerializeField]
  private bool m_includeChildren = false;

  private void Awake()
  {
    // Only the sources present during Awake are affected. Sources added later keep the default
    // setting.
    AudioSource[] sources = m_includeChildren ?
      GetComponentsInChildren<AudioSource>() : GetComponents<AudioSource>();
    foreach (var source in sources)
    {
      source.ignoreListenerPause = true;
    }
  }
}
