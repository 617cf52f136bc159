using UnityEngine;

/// <summary>
/// An ability the player can pick in a level: its button's sprite and the control mode it runs.
/// It becomes the active ability when its control mode is enabled, and tells everyone when it is
/// activated, used or cancelled.
/// </summary>
public class Ability : MonoBehaviour
{
    private static Ability s_activeAbility;

    public Sprite buttonSprite;
    public ControlMode controlMode;

    public static Ability activeAbility
    {
        get { return s_activeAbility; }
    }

    void OnControlModeEnabled(ControlMode mode)
    {
        if (mode == controlMode)
        {
            s_activeAbility = this;
            BroadcastRoot.BroadcastMessageToAll("OnAbilityActivated", this);
        }
    }

    public void Use()
    {
        BroadcastRoot.BroadcastMessageToAll("OnAbilityUsed", this);
    }

    public void Cancel()
    {
        BroadcastRoot.BroadcastMessageToAll("OnAbilityCancel", this);
    }
}
