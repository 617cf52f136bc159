using UnityEngine;

/// <summary>
/// Marks the conveyor's root object, which the level turns on when loading has finished and off
/// when the ship leaves.
/// </summary>
public class PositionConveyer : MonoBehaviour
{
}
