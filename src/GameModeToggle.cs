using UnityEngine;
using UnityEngine.UI;

//Checks if the timed mode (and later mystery mode) should be available, then checks
//which game mode is active
public class GameModeToggle : MonoBehaviour
{
    public GameMode.GameType TabType;
    public Sprite OnTab;
    public Sprite OffTab;

    private Image _MyImage;

    /// <summary>
    /// Static, so these flags last across scene loads for the session. Starting true means the
    /// unlock panel appears only after the tab was seen locked during this session.
    /// </summary>
    private static bool _UnlockedMystery = true;
    private static bool _UnlockedTimed = true;

    private void Start()
    {
        int furthestLevel = SaveManager.GetFurthestLevel();

        //If they haven't beat the timed mode tutorial, disable
        if (furthestLevel < 36)
        {
            _UnlockedTimed = false;
            Destroy(gameObject);
            return;
        }

        //Check for a newly unlocked it. If so, activate the notification
        if (!_UnlockedTimed)
        {
            // The panel appears once for each change from locked to unlocked.
            _UnlockedTimed = true;
            GameObject prefab = Resources.Load("Panel_UnlockTimed") as GameObject;
            GameObject inst = Instantiate(prefab);

            inst.transform.SetParent(transform.parent);
            inst.transform.localScale = Vector3.one;
            inst.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
        }

        //Check if they haven't unlocked the mystery mode, then either disable it or unlock the mode (display notification)
        if (transform.childCount != 0)
        {
            if (furthestLevel >= 80)
            {
                Destroy(transform.GetChild(0).gameObject);

                if (!_UnlockedMystery)
                {
                    _UnlockedMystery = true;
                    GameObject prefab = Resources.Load("Panel_UnlockMystery") as GameObject;
                    GameObject inst = Instantiate(prefab);

                    inst.transform.SetParent(transform.parent);
                    inst.transform.localScale = Vector3.one;
                    inst.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
                }
            }
            else
            {
                // The tab stays visible but cannot be pressed.
                _UnlockedMystery = false;
                GetComponent<Button>().interactable = false;
            }
        }
        //Cache our image and check the active mode
        _MyImage = GetComponent<Image>();
        // Without an assigned OffTab, the sprite the image has at startup is used.
        if (OffTab == null)
        {
            OffTab = _MyImage.sprite;
        }
        SetSprite();
    }

    //Checks whether we're active and changes the sprite accordingly
    public void SetSprite()
    {
        if (GameMode.Active == TabType)
        {
            _MyImage.sprite = OnTab;
        }
        else
        {
            _MyImage.sprite = OffTab;
        }
        // The image is resized to the new sprite's native size after each swap.
        _MyImage.SetNativeSize();
    }

    //Handles pressing and then calls SetSprite()
    public void OnPressed()
    {
        // Only this tab's sprite refreshes. Other tabs keep their sprite until their own SetSprite
        // runs.
        GameMode.Active = TabType;
        SetSprite();
    }
}
