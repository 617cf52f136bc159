using UnityEngine;
using UnityEngine.UI;

public class AchievementButton : MonoBehaviour {

    public RectTransform ProgressBarMask;
    public Button ClaimButton;

    public Text Counter;

    // -1 == Currently Equiped Fizz
    public int FizzieIndex = -1;
    public int AchievementIndex;

    private float MaskWidth;

    void Start() {
        // Found by child name. If several match, the last one wins; if none does, reading its size
        // below fails.
        if (ProgressBarMask == null) {
            var maskThings = GetComponentsInChildren<Mask>();
            foreach (var maskThing in maskThings) {
                if (maskThing.name == "ProgressBarMask") {
                    ProgressBarMask = maskThing.GetComponent<RectTransform>();
                }
            }
        }

        // Same lookup by name as the mask.
        if (ClaimButton == null) {
            var buttonThings = GetComponentsInChildren<Button>();
            foreach (var buttonThing in buttonThings) {
                if (buttonThing.name == "ClaimButton") {
                    ClaimButton = buttonThing;
                }
            }
        }

        // Captures the full bar's y size before it is scaled below, e.g. 200 at progress 0.25
        // becomes 50.
        MaskWidth = ProgressBarMask.sizeDelta.y;

        var achievementStat = Achievements.AchievementStat(FizzieIndex, AchievementIndex);
        // Set the Initial Value of the Mask
        ProgressBarMask.sizeDelta = new Vector2(ProgressBarMask.sizeDelta.x, MaskWidth * Achievements.ProgressFromStat(achievementStat));

        // Set the text of the Counter
        Counter.text = Achievements.ProgressStringFromStat(achievementStat);

        // Check if we're not able to claim the level
        if (Achievements.LevelFromStat(achievementStat) <= Achievements.LastClaimedLevel(achievementStat)) {
            // Can't claim a level that's painted us all black
            ClaimButton.gameObject.SetActive(false);
        }
        else {
            // Make sure everyone can claim this sweet level
            ClaimButton.gameObject.SetActive(true);
        }
    }

    // For when you press the Claim Button
    public void OnPressed() {
        string achievementStat = Achievements.AchievementStat(FizzieIndex, AchievementIndex);

        // Claiming first makes LastClaimedLevel below return the level just claimed, which the
        // popup then shows.
        Achievements.ClaimLevel(achievementStat);

        // Load the Popup that shows the player what they earned
        GameObject popup = Resources.Load("Panel_ClaimReward") as GameObject;
        GameObject popupRef = Instantiate(popup);
        // Goes under the third child of _FinalCanvas, and fails if that is missing. SetParent
        // keeps world scale, hence the resets below.
        popupRef.transform.SetParent(GameObject.Find("_FinalCanvas").transform.GetChild(2));

        // Make sure it's at the right location
        popupRef.transform.localScale = Vector3.one;
        popupRef.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

        // Setup everything for the popup
        popupRef.GetComponent<ClaimRewardPopup>().SetReward(Achievements.LastClaimedLevel(achievementStat));

        // Chick Claim Status of the button
        if (Achievements.LevelFromStat(achievementStat) <= Achievements.LastClaimedLevel(achievementStat)) {
            // Can't claim a level that's painted us all black
            ClaimButton.gameObject.SetActive(false);
        }
    }
}
