using UnityEngine;

/// <summary>
/// One phase of a touch as the responders see it, in world and screen space. Deltas are taken
/// since the touch began and since its previous event; velocity is in world units per second.
/// </summary>
public class InputTouch
{
    public Vector2 worldPosition { get; private set; }
    public Vector2 screenPosition { get; private set; }
    public Vector2 deltaBeganWorldVector { get; private set; }
    public Vector2 deltaPrevWorldVector { get; private set; }
    public Vector2 deltaPrevWorldVelocity { get; private set; }
    public float time { get; private set; }

    public InputTouch(Vector2 screenPosition, Vector2 worldPosition, Vector2 beganWorldPosition, Vector2 prevWorldPosition, float deltaTime, float time)
    {
        this.screenPosition = screenPosition;
        this.worldPosition = worldPosition;
        this.time = time;
        deltaBeganWorldVector = worldPosition - beganWorldPosition;
        deltaPrevWorldVector = worldPosition - prevWorldPosition;
        deltaPrevWorldVelocity = deltaTime > 0f ? deltaPrevWorldVector / deltaTime : Vector2.zero;
    }
}
