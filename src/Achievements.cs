/*
 * Keeps persistent per-kind counters for four kinds of alien events (rescued, grown, used,
 * activated) and turns them into tiered achievement levels and progress. Each event bumps two
 * counters in SecurePersistentData: one for the alien's own prefix (or the default prefix when the
 * index is negative) and one for the all-aliens total. The key of a counter is a prefix from
 * DEFAULT_FIZZIE, Powerups.All or ALL_FIZZIES, followed by one of the suffix constants.
 * LevelFromStat, ProgressFromStat and ProgressStringFromStat read a counter and compare it with
 * the thresholds in s_achievements. ClaimLevel stores a separate ".claimed" counter that trails
 * the reached level.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class Achievements
{
  /// <summary>
  /// One achievement: the persistent counter key it watches and its ascending thresholds, one per
  /// level.
  /// </summary>
  private class AchievementLevel {
    public string stat;
    public int[] levels;
  }
  private static Dictionary<string, int> ATTEMPTED_ACHIEVEMENTS;
  private static Dictionary<string, int> MET_ACHIEVEMENTS;
  private const string RESCUED = ".rescued";
  private const string GROWN = ".grown";
  private const string USED = ".used";
  private const string ACTIVATED = ".activated";
  private const string DEFAULT_FIZZIE = "com.guru.default";
  private const string ALL_FIZZIES = "com.guru.all";
  private const string CLAIMED = ".claimed";

  /// <summary>
  /// Forty entries: four for the default prefix, four for each of Powerups.All[0] through [7], and
  /// four for the all-aliens totals. Powerups.All is indexed up to 7 here, so it must hold at least
  /// eight entries when this static field is initialised. The level lookups below match an entry by
  /// comparing its stat string exactly with the key they are given.
  /// </summary>
  private static AchievementLevel[] s_achievements = new AchievementLevel[] {
    new AchievementLevel {
      stat = DEFAULT_FIZZIE + RESCUED,
      levels = new int[]{ 10, 50, 100 },
    },
    new AchievementLevel {
      stat = DEFAULT_FIZZIE + GROWN,
      levels = new int[]{ 10, 50, 100 },
    },
    new AchievementLevel {
      stat = DEFAULT_FIZZIE + USED,
      levels = new int[]{ 10, 50, 100 },
    },
    new AchievementLevel {
      stat = DEFAULT_FIZZIE + ACTIVATED,
      levels = new int[]{ 10, 50, 100 },
    },
    new AchievementLevel {
      stat = Powerups.All[0] + RESCUED,
      levels = new int[]{ 5, 50, 100 },
    },
    new AchievementLevel {
      stat = Powerups.All[0] + GROWN,
      levels = new int[]{ 5, 25, 50 },
    },
    new AchievementLevel {
      stat = Powerups.All[0] + USED,
      levels = new int[]{ 5, 15, 50 },
    },
    new AchievementLevel {
      stat = Powerups.All[0] + ACTIVATED,
      levels = new int[]{ 50, 250, 500 },
    },
    new AchievementLevel {
      stat = Powerups.All[1] + RESCUED,
      levels = new int[]{ 10, 50, 100 },
    },
    new AchievementLevel {
      stat = Powerups.All[1] + GROWN,
      levels = new int[]{ 5, 25, 50 },
    },
    new AchievementLevel {
      stat = Powerups.All[1] + USED,
      levels = new int[]{ 5, 15, 50 },
    },
    new AchievementLevel {
      stat = Powerups.All[1] + ACTIVATED,
      levels = new int[]{ 50, 250, 500 },
    },
    new AchievementLevel {
      stat = Powerups.All[2] + RESCUED,
      levels = new int[]{ 10, 50, 100 },
    },
    new AchievementLevel {
      stat = Powerups.All[2] + GROWN,
      levels = new int[]{ 5, 25, 50 },
    },
    new AchievementLevel {
      stat = Powerups.All[2] + USED,
      levels = new int[]{ 5, 15, 50 },
    },
    new AchievementLevel {
      stat = Powerups.All[2] + ACTIVATED,
      levels = new int[]{ 50, 250, 500 },
    },
    new AchievementLevel {
      stat = Powerups.All[3] + RESCUED,
      levels = new int[]{ 10, 50, 100 },
    },
    new AchievementLevel {
      stat = Powerups.All[3] + GROWN,
      levels = new int[]{ 5, 25, 50 },
    },
    new AchievementLevel {
      stat = Powerups.All[3] + USED,
      levels = new int[]{ 5, 15, 50 },
    },
    new AchievementLevel {
      stat = Powerups.All[3] + ACTIVATED,
      levels = new int[]{ 50, 250, 500 },
    },
    new AchievementLevel {
      stat = Powerups.All[4] + RESCUED,
      levels = new int[]{ 10, 50, 100 },
    },
    new AchievementLevel {
      stat = Powerups.All[4] + GROWN,
      levels = new int[]{ 5, 25, 50 },
    },
    new AchievementLevel {
      stat = Powerups.All[4] + USED,
      levels = new int[]{ 5, 15, 50 },
    },
    new AchievementLevel {
      stat = Powerups.All[4] + ACTIVATED,
      levels = new int[]{ 50, 250, 500 },
    },
    new AchievementLevel {
      stat = Powerups.All[5] + RESCUED,
      levels = new int[]{ 10, 50, 100 },
    },
    new AchievementLevel {
      stat = Powerups.All[5] + GROWN,
      levels = new int[]{ 5, 25, 50 },
    },
    new AchievementLevel {
      stat = Powerups.All[5] + USED,
      levels = new int[]{ 5, 15, 50 },
    },
    new AchievementLevel {
      stat = Powerups.All[5] + ACTIVATED,
      levels = new int[]{ 50, 250, 500 },
    },
    new AchievementLevel {
      stat = Powerups.All[6] + RESCUED,
      levels = new int[]{ 10, 50, 100 },
    },
    new AchievementLevel {
      stat = Powerups.All[6] + GROWN,
      levels = new int[]{ 5, 25, 50 },
    },
    new AchievementLevel {
      stat = Powerups.All[6] + USED,
      levels = new int[]{ 5, 15, 50 },
    },
    new AchievementLevel {
      stat = Powerups.All[6] + ACTIVATED,
      levels = new int[]{ 50, 250, 500 },
    },
    new AchievementLevel {
      stat = Powerups.All[7] + RESCUED,
      levels = new int[]{ 10, 50, 100 },
    },
    new AchievementLevel {
      stat = Powerups.All[7] + GROWN,
      levels = new int[]{ 5, 25, 50 },
    },
    new AchievementLevel {
      stat = Powerups.All[7] + USED,
      levels = new int[]{ 5, 15, 50 },
    },
    new AchievementLevel {
      stat = Powerups.All[7] + ACTIVATED,
      levels = new int[]{ 50, 250, 500 },
    },
    new AchievementLevel {
      stat = ALL_FIZZIES + RESCUED,
      levels = new int[]{ 100, 500, 1000 },
    },
    new AchievementLevel {
      stat = ALL_FIZZIES + GROWN,
      levels = new int[]{ 50, 100, 500 },
    },
    new AchievementLevel {
      stat = ALL_FIZZIES + USED,
      levels = new int[]{ 50, 200, 500 },
    },
    new AchievementLevel {
      stat = ALL_FIZZIES + ACTIVATED,
      levels = new int[]{ 500, 1000, 5000 },
    },
  };

  /// <summary>
  /// Builds the key of an all-aliens total, for example ALL_FIZZIES + ".grown" for index 2.
  /// </summary>
  public static string AchievementStatAll(int index)
  {
    return ALL_FIZZIES + AchievementID(index);
  }
  public static string AchievementStat(int fizzie, int index)
  {
    // A negative fizzie selects the default prefix, the same rule IncrementStat uses when
    // counting.
    string fizzieInfo = DEFAULT_FIZZIE;
    if (fizzie >= 0) {
      fizzieInfo = Powerups.All[fizzie];
    }
    // For an index outside 1..4, AchievementID returns null and string concatenation treats it as
    // empty, so only the prefix is returned.
    return fizzieInfo + AchievementID(index);
  }
  public static string AchievementID(int index)
  {
    // The event kinds are numbered from 1: 1 rescued, 2 grown, 3 used, 4 activated.
    switch (index) {
      case 1: return RESCUED;
      case 2: return GROWN;
      case 3: return USED;
      case 4: return ACTIVATED;
    }
    return null;
  }

  private static void IncrementStat(string stat)
  {
    // Reads the stored count with a default of 0, so the first event stores 1.
    SecurePersistentData.Set(stat, (int)SecurePersistentData.Get(stat, 0) + 1, false);
  }
  /// <summary>
  /// Counts one event twice. For example, AlienRescued(2) increments Powerups.All[2] + ".rescued"
  /// and also ALL_FIZZIES + ".rescued", while index -1 increments the default-prefix counter and
  /// the same total.
  /// </summary>
  private static void IncrementStat(int index, string stat)
  {
    if (index < 0) {
      IncrementStat(DEFAULT_FIZZIE + stat);
    } else {
      IncrementStat(Powerups.All[index] + stat);
    }
    IncrementStat(ALL_FIZZIES + stat);
  }

  // functions for incrementing statistics
  public static void AlienRescued(int alien)
  {
    IncrementStat(alien, RESCUED);
  }
  public static void AlienGrown(int alien)
  {
    IncrementStat(alien, GROWN);
  }
  public static void AlienUsed(string alien)
  {
    // Maps a name to the index passed on to Powerups.All. An unmatched name is logged and then
    // counted under the default prefix through index -1.
    switch (alien) {
      case "attract": AlienUsed(0); break;
      case "glue": AlienUsed(1); break;
      case "speaker": AlienUsed(2); break;
      case "shield": AlienUsed(3); break;
      case "gravity": AlienUsed(4); break;
      case "platform": AlienUsed(5); break;
      case "timebomb": AlienUsed(6); break;
      case "stasis": AlienUsed(7); break;
      default: Debug.Log("Couldn't match alien type " + alien + "."); AlienUsed(-1); break;
    }
  }
  public static void AlienUsed(int alien)
  {
    IncrementStat(alien, USED);
  }
  public static void AlienActivated(string alien)
  {
    // Uses the same name-to-index mapping as AlienUsed. An unknown name is also counted under the
    // default prefix.
    switch (alien) {
      case "attract": AlienActivated(0); break;
      case "glue": AlienActivated(1); break;
      case "speaker": AlienActivated(2); break;
      case "shield": AlienActivated(3); break;
      case "gravity": AlienActivated(4); break;
      case "platform": AlienActivated(5); break;
      case "timebomb": AlienActivated(6); break;
      case "stasis": AlienActivated(7); break;
      default: Debug.Log("Couldn't match alien type " + alien + "."); AlienActivated(-1); break;
    }
  }
  public static void AlienActivated(int alien)
  {
    IncrementStat(alien, ACTIVATED);
  }

  // functions for accessing and claiming achievements
  public static int LastClaimedLevel(string statId)
  {
    // The number of levels already claimed for this key. It is 0 until ClaimLevel first runs.
    return (int)SecurePersistentData.Get(statId + CLAIMED, 0);
  }
  public static void ClaimLevel(string statId)
  {
    // Advances the claimed count by one level per call, and only while it is below the reached
    // level. For example, with 3 levels reached and 1 claimed, a call stores 2, and two more calls
    // leave it at 3.
    if (LevelFromStat(statId) > LastClaimedLevel(statId)) {
      SecurePersistentData.Set(statId + CLAIMED, LastClaimedLevel(statId) + 1, false);
    }
  }
  public static int LevelFromStat(string statId)
  {
    // A missing counter counts as 0, which gives level 0.
    int stat = (int)SecurePersistentData.Get(statId, 0);
    AchievementLevel ach = s_achievements.FirstOrDefault(a => a.stat == statId);
    int i;
    // Counts how many thresholds the counter has met, stopping at the first unmet one. With levels
    // {5, 25, 50}, a counter of 4 gives 0, 30 gives 2, and 50 or more gives 3, which equals
    // levels.Length.
    for (i = 0; i < ach.levels.Length && stat >= ach.levels[i]; ++i);
    return i;
  }
  public static float ProgressFromStat(string statId)
  {
    int stat = (int)SecurePersistentData.Get(statId, 0);
    AchievementLevel ach = s_achievements.FirstOrDefault(a => a.stat == statId);
    int level = LevelFromStat(statId);
    // Between two thresholds, progress is measured from the last one met. With {5, 25, 50} and a
    // counter of 30, level 2 gives (30-25)/(50-25) = 0.2.
    if (level > 0 && level < ach.levels.Length) {
      float num = stat - ach.levels[level - 1];
      float den = ach.levels[level] - ach.levels[level - 1];
      return num / den;
    } else if (level == 0) {
      // Below the first threshold, progress runs from zero. For example, a counter of 2 against 5
      // gives 0.4.
      return (float)stat / (float)ach.levels[level];
    }
    // Reached only when every threshold has been met, so the bar shows full.
    return 1f;
  }
  public static string ProgressStringFromStat(string statId)
  {
    int stat = (int)SecurePersistentData.Get(statId, 0);
    AchievementLevel ach = s_achievements.FirstOrDefault(a => a.stat == statId);
    int level = LevelFromStat(statId);
    // Produces the same fraction as ProgressFromStat, written as counts. With {5, 25, 50} and a
    // counter of 30, the result is "5/25".
    if (level > 0 && level < ach.levels.Length) {
      int num = stat - ach.levels[level - 1];
      int den = ach.levels[level] - ach.levels[level - 1];
      return "" + num + "/" + den;
    } else if (level == 0) {
      return "" + stat + "/" + ach.levels[level];
    }
    // Once every level is met, the last threshold is shown over itself, for example "50/50",
    // rather than the actual counter.
    return "" + ach.levels[ach.levels.Length - 1] + "/" + ach.levels[ach.levels.Length - 1];
  }
}
