/// <summary>
/// Names three menu screens, numbered from zero in declaration order.
/// </summary>
public enum FizzieMenuState
{
    SELECT_SCREEN = 0,
    CONFIRM_SCREEN,
    GEM_PURCHASE_SCREEN
}
