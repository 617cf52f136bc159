using UnityEngine;

/// <summary>
/// Progress through the planets and levels, kept in SecurePersistentData: the level being played,
/// stars and best times per level, the furthest level reached and the fizzie fountain flags.
/// </summary>
public static class SaveManager
{
    /// <summary>
    /// Levels on each planet, in planet order. The scenes list the levels; this is their count.
    /// </summary>
    static readonly int[] LEVELS_PER_PLANET = { 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10 };

    const string PLANET = "save.planet";
    const string LEVEL = "save.level";
    const string FURTHEST = "save.furthest";
    const string STARS = "save.stars.";
    const string TIME = "save.time.";
    const string FOUNTAIN_UNLOCK = "save.fountain.unlocked";
    const string FOUNTAIN_TUTORIAL = "save.fountain.tutorial";

    static int s_currentPlanet;
    static int s_currentLevel;

    /// <summary>
    /// The planet being played, counted from 0 as PlanetBase.index is.
    /// </summary>
    public static int CurrentPlanet
    {
        get { return s_currentPlanet; }
        set
        {
            s_currentPlanet = value;
            SecurePersistentData.Set(PLANET, value);
        }
    }

    /// <summary>
    /// The level being played, counted from 0 within its planet.
    /// </summary>
    public static int CurrentLevel
    {
        get { return s_currentLevel; }
        set
        {
            s_currentLevel = value;
            SecurePersistentData.Set(LEVEL, value);
        }
    }

    /// <summary>
    /// The key of the level being played, "planet-level" with the planet counted from 1.
    /// </summary>
    public static string CurrentLevelKey
    {
        get { return Key(CurrentPlanet, CurrentLevel); }
        set
        {
            int planet, level;
            ParseKey(value, out planet, out level);
            CurrentPlanet = planet;
            CurrentLevel = level;
        }
    }

    static string Key(int planet, int level)
    {
        return (planet + 1) + "-" + level;
    }

    static void ParseKey(string key, out int planet, out int level)
    {
        string[] parts = key.Split('-');
        planet = int.Parse(parts[0]) - 1;
        level = int.Parse(parts[1]);
    }

    /// <summary>
    /// Brings back the planet last played from the save.
    /// </summary>
    public static void LoadCurrentPlanet()
    {
        s_currentPlanet = (int)SecurePersistentData.Get(PLANET, 0);
    }

    public static int AbsoluteLevel(int planet, int level)
    {
        int absolute = level;
        for (int i = 0; i < planet && i < LEVELS_PER_PLANET.Length; i++)
        {
            absolute += LEVELS_PER_PLANET[i];
        }
        return absolute;
    }

    public static bool IsLastLevelOfPlanet()
    {
        return CurrentLevel == LEVELS_PER_PLANET[CurrentPlanet] - 1;
    }

    public static int GetStars(int planet, int level)
    {
        return (int)SecurePersistentData.Get(STARS + Key(planet, level), 0);
    }

    /// <summary>
    /// Keeps the best star count of the level, and moves the furthest level on past a level won.
    /// </summary>
    public static void SetStars(string levelKey, int stars, bool save)
    {
        int planet, level;
        ParseKey(levelKey, out planet, out level);
        int best = Mathf.Max(stars, GetStars(planet, level));
        SecurePersistentData.Set(STARS + levelKey, best);
        if (stars > 0)
        {
            int next = AbsoluteLevel(planet, level) + 2;
            if (next > GetFurthestLevel())
            {
                SecurePersistentData.Set(FURTHEST, next);
            }
        }
        if (save)
        {
            SecurePersistentData.Save();
        }
    }

    /// <summary>
    /// The number, counted from 1, of the furthest level that is open.
    /// </summary>
    public static int GetFurthestLevel()
    {
        return (int)SecurePersistentData.Get(FURTHEST, 1);
    }

    /// <summary>
    /// The best time of a level in seconds; 0 when there is none.
    /// </summary>
    public static int GetTime(int planet, int level)
    {
        return (int)SecurePersistentData.Get(TIME + Key(planet, level), 0);
    }

    public static void SetTime(int seconds, bool save)
    {
        SecurePersistentData.Set(TIME + CurrentLevelKey, seconds, save);
    }

    public static int GetTotalStars()
    {
        int total = 0;
        for (int planet = 0; planet < LEVELS_PER_PLANET.Length; planet++)
        {
            for (int level = 0; level < LEVELS_PER_PLANET[planet]; level++)
            {
                total += GetStars(planet, level);
            }
        }
        return total;
    }

    public static int GetTotalTrophies()
    {
        int total = 0;
        for (int planet = 0; planet < LEVELS_PER_PLANET.Length; planet++)
        {
            for (int level = 0; level < LEVELS_PER_PLANET[planet]; level++)
            {
                if (GetTime(planet, level) > 0)
                {
                    total++;
                }
            }
        }
        return total;
    }

    public static bool GetFizzieFountainUnlock()
    {
        return (bool)SecurePersistentData.Get(FOUNTAIN_UNLOCK, false);
    }

    public static void SetFizzieFountainUnlock(bool unlocked)
    {
        SecurePersistentData.Set(FOUNTAIN_UNLOCK, unlocked);
    }

    public static bool GetFizzieFountainTutorial()
    {
        return (bool)SecurePersistentData.Get(FOUNTAIN_TUTORIAL, false);
    }

    public static void SetFizzieFountainTutorial(bool active)
    {
        SecurePersistentData.Set(FOUNTAIN_TUTORIAL, active, true);
    }
}
