/// <summary>
/// Something a stasis block can freeze and let go.
/// </summary>
public interface IFreezable
{
    bool Freeze(StasisBlock freezer, int distance);

    bool Unfreeze(StasisBlock freezer);
}
