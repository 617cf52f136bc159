using UnityEngine;

/// <summary>
/// The level ends only when FinishCountdown runs, not when the timer value runs out.
/// </summary>
public class CountDown : MonoBehaviour
{
    public UseAllBlocksLevelOver LevelShare;       // This is the script on Game UI that decides if level is over 
    AudioSource _TimerSound;
    public BottlePurchaseMenu BottleMenu;

	// Use this for initialization
	void Start ()
	{
        _TimerSound = gameObject.GetComponent<AudioSource>();     // this script is on the scoreboard object
	}
	
	// This is called at the end og the count down animation
    public void FinishCountdown()
    {
        LevelShare.EndLevel();      // Called at the end of countdown animation, when countdown is over, Level has officially ended
    }

    public void PlaySound()    // This is just play the countdown tick sound:
    {
        SoundManager.Instance.PlaySoundOnce(_TimerSound, 1.0f);
    }

    public void RemoveBottleMenu()
    {
        // The bottle menu button stays visible only for an exact 3-star score.
        if(SingletonBehaviour<LevelScore>.instance.stars != 3)
        {
            BottleMenu.HideMenuButton();
        }
    }
}
