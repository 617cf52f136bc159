/// <summary>
/// The look a block takes when it is upgraded: one per alien power, in alien type order, then the
/// plain upgraded look.
/// </summary>
public enum BlockType
{
    Attract,
    Glue,
    Speaker,
    Shield,
    Gravity,
    Platform,
    TimeBomb,
    Stasis,
    Upgraded
}
