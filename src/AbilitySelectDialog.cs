using UnityEngine;

/// <summary>
/// Fills one button per available ability and hides the buttons left over.
/// </summary>
public class AbilitySelectDialog : MonoBehaviour {
    [SerializeField] GameObject[] m_abilityButtons;

    /// <summary>
    /// Runs each time the dialog is enabled, so buttons always match the current ability list.
    /// There must be at least as many buttons as abilities.
    /// </summary>
    void OnEnable() {
        var backend = SingletonBehaviour<BackEnd>.instance;
        var abilities = backend.GetAvailableAbilities();
        int numAbilities = abilities.Count;
        int numAbilityButtons = m_abilityButtons.Length;

        // First initialize all the buttons we have
        for (int i = 0; i < numAbilities; i++) {
            var button = m_abilityButtons[i];
            var ability = abilities[i];

            // Update the sprite
            var spriteRenderer = button.GetComponent<SpriteRenderer>();
            spriteRenderer.sprite = ability.buttonSprite;

            // Set the control mode
            var buttonControlMode = button.GetComponent<ButtonEnableControlMode>();
            buttonControlMode.controlMode = ability.controlMode;

            // Make sure to enable (un-deactivate!) the button
            button.SetActive(true);
        }

        // Then deactivate any remaining buttons
        for (int i = numAbilities; i < numAbilityButtons; i++) {
            m_abilityButtons[i].SetActive(false);
        }
    }
}
