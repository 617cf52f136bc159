/// <summary>
/// The fountain's growth pods: one id each, and the price of the next unlock by the number open.
/// </summary>
public static class TubeUnlocks
{
    public static string[] All = { "tube.1", "tube.2", "tube.3", "tube.4", "tube.5", "tube.6", "tube.7", "tube.8" };

    public static string Tube1 = All[0];

    public static int[] AllPriceCoins = { 500, 500, 500, 500, 500, 500, 500, 500, 500 };

    public static int[] AllPriceBills = { 5, 5, 5, 5, 5, 5, 5, 5, 5 };
}
