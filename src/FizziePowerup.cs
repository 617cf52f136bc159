/// <summary>
/// A fizzie: NONE, then the eight in Powerups.All order, so Powerups.All[(int)p - 1] is its id.
/// </summary>
public enum FizziePowerup
{
    NONE = 0,
    ATTRACT,
    GLUE,
    SPEAKER,
    SHIELD,
    GRAVITY,
    PLATFORM,
    TIMEBOMB,
    STASIS
}
