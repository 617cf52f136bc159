using UnityEngine;
using UnityEngine.UI;

//Determines what reward you're given
public class ClaimRewardPopup : MonoBehaviour
{
    private const int LEVEL_1_REWARD = 1;
    private const int LEVEL_2_REWARD = 5;
    private const int LEVEL_3_REWARD = 10;

    //The text element to display the Reward amount in
    public Text Count;

    // Use this for initialization
    public void Start()
    {
        //Play the reward received sound effect
        SoundManager.Instance.PlaySoundClip(GetComponent<AudioSource>().clip, 1f);
    }

    /// <summary>
    /// Grants bills each time it is called, so call it once per claim. Level 0 or below counts as
    /// level 1 (1 bill), level 2 grants 5, and anything above 2 grants 10.
    /// </summary>
    public void SetReward(int level)
    {
        if (level <= 1)
        {
            Count.text = LEVEL_1_REWARD.ToString();
            StoreData.IncrementInventory(Currencies.Bills, LEVEL_1_REWARD, true);
        }
        else if (level == 2)
        {
            Count.text = LEVEL_2_REWARD.ToString();
            StoreData.IncrementInventory(Currencies.Bills, LEVEL_2_REWARD, true);
        }
        else
        {
            Count.text = LEVEL_3_REWARD.ToString();
            StoreData.IncrementInventory(Currencies.Bills, LEVEL_3_REWARD, true);
        }
    }
}
