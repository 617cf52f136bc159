using System;
using UnityEngine;

/// <summary>
/// Something a block touches, and where, in the block's local space.
/// </summary>
[Serializable]
public class BlockContact
{
    public GameObject go;
    public Vector3 contact;
}
