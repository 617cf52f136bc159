/*
 * Shows how many bonus crates remain and counts down as crates are opened, disabling the
 * StandardButton and dimming the text once none are left.
 */
using UnityEngine;

public class CrateModeButton : MonoBehaviour {
    [SerializeField] private TextMesh m_textMesh;
    [SerializeField] private int m_crateCount = 1;
    /// <summary>
    /// Multiplying a Color also scales its alpha, so the default is half-bright, half-transparent
    /// green.
    /// </summary>
    [SerializeField] private Color m_disabledTextColor = Color.green * 0.5f;

    void Awake() {
        if(m_textMesh == null) {
            m_textMesh = GetComponent<TextMesh>();
        }
    }

    void Start() {
        UpdateText();
    }

    private void UpdateText() {
        m_textMesh.text = string.Format("{0}", m_crateCount);
    }

    void OnCrateOpened(BonusCrate openedCrate) {
        m_crateCount--;
        if (m_crateCount == 0) {
            GetComponent<StandardButton>().enabled = false;
            m_textMesh.color = m_disabledTextColor;
        }
        UpdateText();
    }
}
