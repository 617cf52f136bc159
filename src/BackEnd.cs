using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds what the menus and the levels hand each other across scene loads: the last level played
/// and its result, the chosen character and the postcard. One copy lives across loads.
/// </summary>
public class BackEnd : SingletonBehaviour<BackEnd>
{
    public string lastLevelPlayed = string.Empty;
    public int[] starScores = new int[3];
    public int score;
    public int stars;
    public Texture2D postcardTexture;
    public CharacterDescription activeCharacter;

    /// <summary>
    /// The game's levels, by scene name, in the order they are played.
    /// </summary>
    public List<string> levels = new List<string>();

    protected override void Awake()
    {
        if (instantiated && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Finds a level of the game's list by its scene name.
    /// </summary>
    public bool TryGetLevelByName(string sceneName, out LevelPath level)
    {
        int index = levels.IndexOf(sceneName);
        level = index >= 0 ? new LevelPath(index, levels.Count) : null;
        return index >= 0;
    }

    /// <summary>
    /// Makes the level after the one in play the current level, as its level button would (the
    /// next planet's first after a planet's last), and gives its scene.
    /// </summary>
    public string NextLevel()
    {
        if (SaveManager.IsLastLevelOfPlanet())
        {
            SaveManager.CurrentPlanet += 1;
            SaveManager.CurrentLevel = 0;
        }
        else
        {
            SaveManager.CurrentLevel += 1;
        }
        return levels[levels.IndexOf(Application.loadedLevelName) + 1];
    }

    void OnSelectedPlayerChanged(CharacterDescription character)
    {
        activeCharacter = character;
    }

    /// <summary>
    /// The abilities the level in play offers, in the order the scene holds them.
    /// </summary>
    public IList<Ability> GetAvailableAbilities()
    {
        List<Ability> abilities = new List<Ability>();
        foreach (Ability ability in FindObjectsOfType<Ability>())
        {
            if (ability.enabled && ability.controlMode != null)
            {
                abilities.Add(ability);
            }
        }
        return abilities;
    }
}
