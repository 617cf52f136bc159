using UnityEngine;

/// <summary>
/// Marks a template object whose components BlockBody.SetBehaviour copies onto a block.
/// </summary>
public class BlockBehaviour : MonoBehaviour
{
}
