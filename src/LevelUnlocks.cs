/// <summary>
/// Each fizzie, by the absolute level (counted from 0) whose win unlocks it.
/// </summary>
public enum LevelUnlocks
{
    HUDDLEUP = 4,
    GLOOP = 9,
    RADICOLA = 14,
    ZONE = 19,
    O2LITE = 24,
    ROOT = 29,
    CHERRY = 34,
    ZERO_COOL = 39
}
