/*
 * Runs the tube room's purchase and unlock prompts and the looping fill sound. Start grants one
 * Bills when the save says the fountain tutorial is on, sets the shared tutorial flag to match,
 * and hides both prompts. Each Accept or Cancel method hides its prompt and reports the outcome to
 * whatever is subscribed to PaidUnlockEvent or UnlockTubeEvent. Every frame, Update checks the
 * child pods to decide whether the filling sound should keep looping.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TubeGrowthManager : MonoBehaviour {
	
	public System.Action<bool> PaidUnlockEvent;
	public System.Action<bool, bool> UnlockTubeEvent;

	/// <summary>
	/// TubeGrowthPicker reads this static flag too, so the value set in Start decides whether both
	/// classes run their tutorial steps.
	/// </summary>
	static public bool TutorialActive = false;

	public TubeGrowthPicker Dialog;

	public GameObject Purchase;
	public GameObject TubeUnlock;

	public Advertiser Ads;

	public Sprite OutOfOrder;
	public Sprite OutOfOrderLit;
	public Sprite Fill;
	public Sprite FillLit;
	public Sprite BabyFizzie;
	public Sprite[] Aliens;
	public Animator[] AdultFizzies;
	public Color[] AlienColors;
	public Sprite[] Buttons;
	public Sprite[] ButtonsLit;

	public AudioClip PurchaseSound;
	public AudioSource BottleFilling;

	void Start() {
		if(SaveManager.GetFizzieFountainTutorial()){
			StoreData.IncrementInventory(Currencies.Bills, 1, true);
			TutorialActive = true;
			}
		else{
			TutorialActive = false;
			}
		
		Purchase.SetActive(false);
		TubeUnlock.SetActive(false);
	}

	void Update(){
		// The pods are looked up again each frame, and the sound loops while at least one of them
		// reports a nonzero getTime.
		TubeGrowthPod[] tgp = gameObject.GetComponentsInChildren<TubeGrowthPod>();
		bool audioPlaying = false;
		foreach(TubeGrowthPod tube in tgp){
			if(tube.getTime != 0){
				audioPlaying = true;
				}
			}
		if(audioPlaying){
			// Checking IsSoundPlaying first means the loop starts once instead of restarting every
			// frame.
			if(!SoundManager.Instance.IsSoundPlaying(BottleFilling) )
			   SoundManager.Instance.PlaySoundLoop(BottleFilling);
			}
		else{
			if ( SoundManager.Instance.IsSoundPlaying(BottleFilling))
			SoundManager.Instance.StopSound(BottleFilling);
			}
		}

	public void AcceptPaidUnlock() {
		SoundManager.Instance.PlaySoundClip(PurchaseSound, 1.0f);
		if(TutorialActive)
			HandleTut();
		Purchase.SetActive(false);
		if (PaidUnlockEvent != null)
			PaidUnlockEvent(true);
	}

	public void CancelPaidUnlock() {
		Purchase.SetActive(false);
		if (PaidUnlockEvent != null)
			PaidUnlockEvent(false);
	}

	public void AcceptUnlockTube(int coin) {
		SoundManager.Instance.PlaySoundClip(PurchaseSound, 1.0f);
		TubeUnlock.SetActive(false);
		// The second argument is true only for a positive coin, so 5 sends (true, true) and 0
		// sends (true, false).
		if (UnlockTubeEvent != null)
			UnlockTubeEvent(true, coin > 0);
	}

	public void CancelUnlockTube() {
		TubeUnlock.SetActive(false);
		if (UnlockTubeEvent != null)
			UnlockTubeEvent(false, false);
	}
	
	private void HandleTut(){
		// The pay arrow is hidden and the collect step enabled only when the collect step exists.
		if(GameObject.Find("TapToCollectHuddleTutorial") != null){
			if(GameObject.Find("PayCrystalArrowTutorial") != null){
				GameObject.Find("PayCrystalArrowTutorial").GetComponent<TutorialGeneric>().HideTutorial();
			}
			GameObject.Find("TapToCollectHuddleTutorial").GetComponent<TutorialStandard>().enabled = true;
		}
	}
}
