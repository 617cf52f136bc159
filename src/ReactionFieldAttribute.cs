using System;
using UnityEngine;

/// <summary>
/// Marks a field that holds a reaction for ReactionPlayer.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ReactionFieldAttribute : PropertyAttribute
{
}
