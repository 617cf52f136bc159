using UnityEngine;

/// <summary>
/// A character the player can pick: its name, its description and its large picture.
/// </summary>
public class CharacterDescription : ScriptableObject
{
    public string Name;
    public string Description;
    public GameObject Large;
}
