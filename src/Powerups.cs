/// <summary>
/// The eight fizzies, in alien type order (attract, glue, speaker, shield, gravity, platform,
/// timebomb, stasis), with what each costs to grow and how many hours it takes.
/// </summary>
public static class Powerups
{
    public const string HuddleUp = "fizzie.huddleup";
    public const string Gloop = "fizzie.gloop";
    public const string Radicola = "fizzie.radicola";
    public const string Zone = "fizzie.zone";
    public const string O2Lite = "fizzie.o2lite";
    public const string VitaRoot = "fizzie.vitaroot";
    public const string CherryBoom = "fizzie.cherryboom";
    public const string ZeroCool = "fizzie.zerocool";

    public static string[] All = { HuddleUp, Gloop, Radicola, Zone, O2Lite, VitaRoot, CherryBoom, ZeroCool };

    public static int[] AllPriceCoins = { 100, 100, 100, 100, 100, 100, 100, 100 };

    public static float[] GrowthTime = { 2f, 4f, 1f, 8f, 4f, 12f, 1f, 24f };
}
