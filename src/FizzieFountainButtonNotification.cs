using System;
using UnityEngine;
using UnityEngine.UI;

//Handles the notification for the fizzie fountain. If the fizzie fountain hasn't been unlocked,
//we don't even check it. Otherwise the notification is set off when the user has fizzies that
//are finished brewing
public class FizzieFountainButtonNotification : MonoBehaviour
{
    /// <summary>
    /// Half a second per sprite, as in the achievement button.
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
        //Don't even check it if the fountain isn't, well, available to check
        if (!SaveManager.GetFizzieFountainUnlock())
        {
            // This only greys out the button and removes this component. The GameObject and its
            // Button stay in the scene.
            GetComponent<Button>().interactable = false;
            Destroy(this);
        }

	    //Check the Fizzie fountain. If there's a finished fizzie, indicate it
	    for (int i = 0; i < Powerups.All.Length; ++i)
	    {
	        // A tube counts as finished when it holds content and its completion time is in the
	        // past. The time is compared against the device's local clock (DateTime.Now).
	        string tubeContent = TubeGrowthPod.GrowthTubeContent(i);
	        if (tubeContent != null 
	            && tubeContent != string.Empty 
	            && tubeContent != string.Empty 
                && DateTime.Now > TubeGrowthPod.TimeToComplete(i))
	        {
	            // One finished tube is enough. Nothing in this class sets _Notify back to false,
	            // so blinking lasts as long as the component does.
	            _Notify = true;
	        }
	    }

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
	            // The overshoot is carried over as in the achievement button, so the blink rate
	            // does not drift with frame time.
	            _ElapsedTime += TIME_TO_BLINK;
	        }
	    }
	}
}
