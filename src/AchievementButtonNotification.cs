using UnityEngine;
using UnityEngine.UI;

//Blinks the supplied image until the user enables the button
public class AchievementButtonNotification : MonoBehaviour
{
    /// <summary>
    /// Half a second per sprite, so one full on/off cycle takes one second.
    /// </summary>
    private const float TIME_TO_BLINK = .5f;

    //Sprite used when the component should be inactive
    private Sprite _OffSprite;

    //Sprite used when the button is pressed
    private Sprite _OnSprite;

    //Sprite that is currently active
    private Sprite _ActiveSprite;

    //Sprite of the object this component is attached to
    private Image _MyImage;

    //Whether notifications have been set
    private bool _Notify;

    //How much time has elapsed since we started notifying
    private float _ElapsedTime;


	// Use this for initialization
	private void Start()
	{
	    //Check the achievement status. If there's any noticeable changes, indicate
	    for (int i = 0; i < Powerups.All.Length; ++i)
	    {
	        // Stats 1 through 4 are checked for every powerup. A single stat whose level is above
	        // its last claimed level is enough to start blinking.
	        for (int j = 1; j <= 4; ++j)
	        {
	            string stat = Achievements.AchievementStat(i, j);
	            if (Achievements.LevelFromStat(stat) > Achievements.LastClaimedLevel(stat))
	            {
	                _Notify = true;
	            }
	        }
	    }

        // The sprite the image has at startup becomes the resting sprite, and the button's pressed
        // sprite is reused as the lit frame of the blink.
        _MyImage = GetComponent<Image>();
	    _OffSprite = _MyImage.sprite;
	    _OnSprite = GetComponent<Button>().spriteState.pressedSprite;
	    _ActiveSprite = _OffSprite;
	}
	
	// Update is called once per frame
	private void Update()
	{
	    if (_Notify)
	    {
	       // _ElapsedTime starts at 0, so the first toggle happens on the first frame.
	       _ElapsedTime -= Time.deltaTime;

	        if (_ElapsedTime < 0)
	        {
	            if (_ActiveSprite == _OnSprite)
	            {
	                _ActiveSprite = _OffSprite;
	            }
	            else
	            {
	                _ActiveSprite = _OnSprite;
	            }
	            _MyImage.sprite = _ActiveSprite;
	            // Adding instead of resetting carries the overshoot forward. At -0.1 the next
	            // toggle comes 0.4 s later.
	            _ElapsedTime += TIME_TO_BLINK;
	        }
	    }
	}

    //Used when the button gets pressed, so we stay on
    public void OnPressed()
    {
        // This stops blinking and puts back the resting sprite whatever the current phase is.
        // Start runs once, so blinking does not come back for this component.
        _Notify = false;
        _ActiveSprite = _OffSprite;
        _MyImage.sprite = _ActiveSprite;
    }
}
