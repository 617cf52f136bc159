namespace DataUtils.Purchasing
{
    /// <summary>
    /// The in-house data library's purchasing part. The game's items are bought through the global
    /// UIPurchaseItem and StoreData; this names the item kinds they handle.
    /// </summary>
    public enum PurchaseKind
    {
        Currency,
        Item
    }
}
