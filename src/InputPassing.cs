/// <summary>
/// What a responder did with a touch. Pass: not mine, the next responder gets it. Hold: mine, and
/// its later phases come only to me. Consume: handled, no one else gets it. Used: as Consume.
/// </summary>
public enum InputPassing
{
    Pass,
    Hold,
    Consume,
    Used
}
