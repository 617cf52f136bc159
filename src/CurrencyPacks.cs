/// <summary>
/// The packs of bills the app store sells: product ids, and the bills each pays, in the same order.
/// </summary>
public static class CurrencyPacks
{
    public static string[] All = { "bills.pack.small", "bills.pack.medium", "bills.pack.large" };
    public static int[] Value = { 10, 50, 100 };
}
