using UnityEngine;
using UnityEngine.UI;

public class AchievementTab : MonoBehaviour {

    public Sprite Active, Inactive;
    public GameObject Panel;
    Image _MyImage;

	// Use this for initialization
	void Start () {
        // Set only in Start, so MakeActive or MakeInactive called earlier would fail.
        _MyImage = GetComponent<Image>();
	}

    public void MakeActive() {
        _MyImage.sprite = Active;
        Panel.SetActive(true);

        // Hide the Notify Image if it's there
        if (transform.childCount > 0) {
            // Child 0 is taken as the marker. MakeInactive never shows it again.
            transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    // Make it Inactive (The sprite, and it's panel)
    public void MakeInactive() {
        _MyImage.sprite = Inactive;
        Panel.SetActive(false);
    }
}
