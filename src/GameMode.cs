/// <summary>
/// The mode the levels are played in, for this session. The standard mode is also the classic
/// one and the one the level select navigates in.
/// </summary>
public static class GameMode
{
    public enum GameType
    {
        STANDARD = 0,
        CLASSIC = STANDARD,
        NAVIGATE = STANDARD,
        TIME = 1,
        SLOTS = 2
    }

    public static GameType Active { get; set; }
}
