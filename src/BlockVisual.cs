using System;
using UnityEngine;

/// <summary>
/// The visual a block takes for one upgrade type.
/// </summary>
[Serializable]
public class BlockVisual
{
    public BlockType type;
    public Transform visual;
}
