/// <summary>
/// The inventory ids of the two currencies: coins are earned in levels, bills are bought.
/// </summary>
public static class Currencies
{
    public const string Coins = "coins";
    public const string Bills = "bills";
}
