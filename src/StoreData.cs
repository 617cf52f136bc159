/// <summary>
/// What the player owns, kept in SecurePersistentData: inventory counts by item id, owned or
/// unlocked flags, and whether the fizzie powerups are on.
/// </summary>
public static class StoreData
{
    const string COUNT = "store.count.";
    const string ENABLED = "store.enabled.";
    const string POWERUPS = "store.powerups";

    public static int InventoryCount(string id)
    {
        return (int)SecurePersistentData.Get(COUNT + id, 0);
    }

    public static void IncrementInventory(string id, int amount, bool save = true)
    {
        SecurePersistentData.Set(COUNT + id, InventoryCount(id) + amount, save);
    }

    /// <summary>
    /// Takes the amount away; the count does not go below zero.
    /// </summary>
    public static void DecrementInventory(string id, int amount, bool save = true)
    {
        int count = InventoryCount(id) - amount;
        SecurePersistentData.Set(COUNT + id, count < 0 ? 0 : count, save);
    }

    public static bool IsInventoryEnabled(string id)
    {
        return (bool)SecurePersistentData.Get(ENABLED + id, false);
    }

    /// <summary>
    /// Marks the item owned; the flag is written to disk when save is true.
    /// </summary>
    public static void EnableInventory(string id, bool save)
    {
        SecurePersistentData.Set(ENABLED + id, true, save);
    }

    /// <summary>
    /// Turns the powerups on; they stay on after a restart only when save is true.
    /// </summary>
    public static void EnablePowerups(bool save)
    {
        SecurePersistentData.Set(POWERUPS, true, save);
    }

    public static bool IsPowerupsEnabled()
    {
        return (bool)SecurePersistentData.Get(POWERUPS, false);
    }

    public static void SaveInventory()
    {
        SecurePersistentData.Save();
    }
}
