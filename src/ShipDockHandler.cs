/*
 * Each public method runs one step of the ship dock's sequence: taking a screenshot, playing the
 * arrival animation, switching slot lights, showing or hiding the fizzie menu, starting the
 * tutorial, activating the conveyor and starting the timer. None of them call each other except
 * ActivateFizzieMenuFromAnimation, which also activates the conveyor.
 */
using UnityEngine;

public class ShipDockHandler : MonoBehaviour
{
    public AudioSource ShipLeaves;
    public GameObject LeftLight;
    public GameObject RightLight;
    public FizzieSelectMenu FizzieMenu;
    public ScreenShotPreview CaptureImageObject;
    public ConveyorSlot LeftSlot;
    public ConveyorSlot RightSlot;
    public Conveyor ConveyorObject;
    public LevelTimeAttackText TimerObject;
    

    public void TakeScreenShot()
    {
        // A screenshot is taken only when the level earned at least one star.
        if (SingletonBehaviour<LevelScore>.instance.stars > 0)
        {
            CaptureImageObject.TakePreview();
        }
    }

    public void PlayArriveAnimation()
    {
        GetComponent<Animator>().Play("ShipArrive");
    }

    public void TurnOnLights()
    {
        // Each light is switched on only if its slot currently holds a block.
        if (LeftSlot.HasABlock())
        {
            LeftLight.SetActive(true);
        }
        if (RightSlot.HasABlock())
        {
            RightLight.SetActive(true);
        }
    }

    public void TurnOffLights()
    {
        LeftLight.SetActive(false);
        RightLight.SetActive(false);
    }

    public void HideFizzieMenu()
    {
        FizzieMenu.gameObject.SetActive(false);     // Its over, it can be hidden
    }
	public void ActivateFizzieMenuFromAnimation()
    {
		StartBlockDrop ();
		if(FizzieMenu != null)
		{
			FizzieMenu.OpenMenu();
		}
    }
    public void StartTutorial()
    {
        if (FizzieMenu != null)
        {
            FizzieMenu.StartFizzieTut();
        }
    }
	public void StartBlockDrop(){

		// Activating the conveyor object lets its Start run on first activation, which begins the
		// starting fill unless it is frozen.
		ConveyorObject.gameObject.SetActive (true);
	}
    public void StartTheTimer()
    {
        TimerObject.StartTimer();
    }
}
