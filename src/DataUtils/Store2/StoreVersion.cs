namespace DataUtils.Store2
{
    /// <summary>
    /// The in-house data library's store part. The game keeps its store in the global StoreData;
    /// this names the store's version.
    /// </summary>
    public static class StoreVersion
    {
        public const int Version = 2;
    }
}
