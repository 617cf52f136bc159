/*
 * Shows the shared BlockBody.inventoryCount in a UI Text and refreshes it at Start, on block
 * dropped or spawned messages, and when UpdateTextAfterCountdown is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlockInventoryCountText : MonoBehaviour {
    [SerializeField] private Text m_textMesh;

    void Awake() {
        // Falls back to a Text on the same object when none is assigned.
        if (m_textMesh == null) {
            m_textMesh = GetComponent<Text>();
        }
    }

    void Start() {
        UpdateText();
    }

    void OnBlockDropped() {
        UpdateText();
    }

    void OnBlockSpawned() {
        UpdateText();
    }

    private void UpdateText() {
        m_textMesh.text = string.Format("{0}", BlockBody.inventoryCount);
    }

    public void UpdateTextAfterCountdown() {
        UpdateText();
    }
}
