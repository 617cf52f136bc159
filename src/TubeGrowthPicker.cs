/*
 * Shows a set of growth choices by scaling its RectTransform between one and zero, and starts
 * closed. OnPressed records the chosen index, closes the dialog, raises ChoiceMade, plays the
 * sounds and logs analytics. A listener then calls RetrieveChoice, which hands the index back once
 * and resets it. While the tutorial flag is set, a press also moves the tutorial forward.
 */
using System;
using UnityEngine;

public class TubeGrowthPicker : MonoBehaviour {

	public System.Action ChoiceMade;

	public AudioClip StartGrowingSound;
	public AudioClip PurchaseSound;

	public AudioClip ElevatorMusic;

	/// <summary>
	/// -1 means no choice is pending, and RetrieveChoice returns -1 with a warning in that case.
	/// </summary>
	int _Index = -1;

	void Start() {
		SoundManager.Instance.PlayMusic(ElevatorMusic);
		CloseDialog();
	}

	public void ResetButtons() {
		FizziePriceText[] priceTexts = GetComponentsInChildren<FizziePriceText>();
		foreach (FizziePriceText fpt in priceTexts) {
			fpt.ResetText();
		}
		FizzieCounterText[] fizzieTexts = GetComponentsInChildren<FizzieCounterText>();
		foreach (FizzieCounterText text in fizzieTexts) {
			text.ResetText();
		}
	}

	public void OpenDialog() {
		ResetButtons();
		GetComponent<RectTransform>().localScale = Vector3.one;
	}

	public void CloseDialog() {
		GetComponent<RectTransform>().localScale = Vector3.zero; 
	}

	public void OnPressed(int index) {
		if(TubeGrowthManager.TutorialActive)
			HandleTut();
		int alienCountInHouse = 0;
		var _PowerPods = FindObjectsOfType(typeof(TubeGrowthPod)) as TubeGrowthPod[];
		foreach (TubeGrowthPod pod in _PowerPods)
		{
			// Counts the unlocked pods in the scene, and that count goes to analytics as the house
			// count.
			if (pod.IsLocked == false)   alienCountInHouse++;   
		}

		// Set before ChoiceMade runs, so a handler can call RetrieveChoice at once.
		_Index = index;
		CloseDialog();
		if (ChoiceMade != null)
			ChoiceMade();

		SoundManager.Instance.PlaySoundClip(PurchaseSound, 1.0f);
		SoundManager.Instance.PlaySoundClip(StartGrowingSound, 1.0f);

		GuruAnalytics.TubeRoomStartGrowing(Powerups.All[index],
						StoreData.InventoryCount(Powerups.All[index]), alienCountInHouse);
	}

	public int RetrieveChoice() {
		if (_Index >= 0) {
			int choice = _Index;
			_Index = -1;
			return choice;
		}
		Debug.LogWarning("No choice was made, error?");
		return -1;
	}

	private void HandleTut(){
		// The fountain tutorial save flag is cleared only when both the pay step and the pick step
		// exist.
		if(GameObject.Find("PayForHuddleTutorial") != null){
			if(GameObject.Find("PickHuddleTutorial") != null ){
				GameObject.Find("PickHuddleTutorial").GetComponent<TutorialGeneric>().HideTutorial();
				SaveManager.SetFizzieFountainTutorial(false);
			}
			GameObject.Find("PayForHuddleTutorial").GetComponent<TutorialStandard>().enabled = true;
		}
	}
}
