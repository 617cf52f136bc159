/*
 * Plays the fizzie window's bottle animations on the attached Animator and hands swap and close
 * requests back to FizzieSelectMenu. FizzieSelectMenu calls PlaceFizzie when a fizzie is picked
 * from the menu and PlaceNextFizzie after one is used while more remain in inventory.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FizzieWindowMonitor : MonoBehaviour
{
    private bool _IsFilled = false;

    private Animator _Animator;

    public FizzieSelectMenu FizzieSelect;

    public AudioClip BottleDropping;

    // Use this for initialization
    void Start()
    {
        _IsFilled = false;
        _Animator = GetComponent<Animator>();
    }

    public void SwapFizzie()
    {
        FizzieSelect.SwitchFizzie();
    }

    public void ManualPlace()
    {
        SoundManager.Instance.PlaySoundClip(BottleDropping, 1f);
        _Animator.Play("InsertFizzie");
        _IsFilled = true;
    }
    public void ManualCloseFizzieMenu()
    {
        // The close is delayed by a coroutine, so the menu shuts about half a second after this
        // call returns, not at once.
        StartCoroutine(WaitToCloseMenu());
    }

    public void PlaceNextFizzie()
    {
        // Layer -1 with normalized time 0 restarts InsertFizzie from its first frame, even when it
        // is already playing.
        _Animator.Play("InsertFizzie", -1, 0);
    }

    /// <summary>
    /// Starts the animation that drops the bottle into the window
    /// </summary>
    /// <returns>Always true</returns>
    public bool PlaceFizzie()
    {
        _Animator.Play("PauseBeforeBottleDrop");
        return true;
    }

    public void EjectFizzie()
    {
        _Animator.Play("EjectFizzie");
        _IsFilled = false;
    }

    // Update is called once per frame
    void Update()
    {
    }

    IEnumerator WaitToCloseMenu()
    {
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(.5f));
        FizzieSelect.ExitFizzieMenu();
    }

}
