/// <summary>
/// Where a block starts: dropped in the level at once, or queued hidden for the conveyor.
/// </summary>
public enum BlockStartMode
{
    InLevel,
    InInventory,
    InLevelEditor
}
