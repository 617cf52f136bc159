/*
 * Exposes a mount transform, falling back to this object's own Transform when none is assigned.
 */
using System.Linq;                      // Contains (at least) .ToList();
using UnityEngine;

[RequireComponent(typeof(Transform))]
public class BlockMountPoint : MonoBehaviour
{
	[SerializeField]
	private Transform 	m_mountPoint;

	public Transform mountPoint { get { return m_mountPoint == null ? GetComponent<Transform>() : m_mountPoint; } }
}
