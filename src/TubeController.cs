using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TubeControllerState = TubeController.State;

// Class representing a tube/growth pod in the tube room
public class TubeController : MonoBehaviour, IPointerClickHandler {

	public enum State { Locked, Empty, Growing, Grown }

	[SerializeField] public int tubeIndex;
	[SerializeField] Text m_timerText;
	[SerializeField] TubeControllerState m_state = TubeControllerState.Locked;

	float m_timer; // timer for the growing process (represented as a float in [0, 1])
	string m_alien; // string id tag of alien
	long m_growCompleteTime; // time that growth completes
	float m_growthTime = 30f;
	Animator m_animator; // animator component
	bool m_forcedGrow = false;

	public bool IsLocked { 
		get { 
			return m_state == TubeControllerState.Locked; 
		}
	} 
 
	// Use this for initialization
	void Start() {
		m_animator = GetComponent<Animator>()
;		m_timerText.gameObject.SetActive(false);

		// Load save data for the state of this tube
		string stateKey = "tubes/" + tubeIndex + "/state";
		// A missing key reads as Locked, so pods never saved start locked.
		m_state = (TubeControllerState) PlayerPrefs.GetInt(stateKey, (int) TubeControllerState.Locked);

		// The first tube (index 0) is always unlocked by default (when the player starts)
		if (tubeIndex == 0 && m_state == TubeControllerState.Locked) {
			// This only changes the in-memory state. It is written back when SetAnimationState
			// calls SaveState.
			m_state = TubeControllerState.Empty;
		}

		// If the tube is growing/done load which alien its growing
		if (m_state == TubeControllerState.Growing || m_state == TubeControllerState.Grown) {
			string alienKey = "tubes/" + tubeIndex + "/alien";
			m_alien = PlayerPrefs.GetString(alienKey);
		}

		// If the tube is still growing start the timer & update growth time/timing
		if (m_state == TubeControllerState.Growing) {
			string timeKey = "tubes/" + tubeIndex + "/time";
			string timeString = PlayerPrefs.GetString(timeKey);
			// The growth duration must be set before m_timer is derived from it below.
			m_growthTime = (float) GetGrowthTime(m_alien).TotalSeconds;
			// The end time is stored as a string of ticks, because PlayerPrefs has no long setter.
			m_growCompleteTime = Int64.Parse(timeString);
			long now = DateTime.Now.Ticks;

			// If we've waited past the finished time then we've grown while the game wasn't loaded
			if (now > m_growCompleteTime) {
				m_timer = 1f;
				m_state = TubeControllerState.Grown;
			}
			// Otherwise we're still growing compute the current timer based on the growth time end (m_growCompleteTime)
			else {
				TimeSpan timeLeft = new TimeSpan(m_growCompleteTime - now);
				// Example: a 4-hour alien (14400 s) with 3600 s left gives 1 - 3600/14400 = 0.75.
				m_timer = 1f - ((float)timeLeft.TotalSeconds / m_growthTime);
			}
		}

		SetAnimationState();
	}
		
	// Return the time it takes to grow a specific alien by id
	public static TimeSpan GetGrowthTime(string alien) {
		// Durations are in hours. An unrecognised id gets zero, so its growth ends at the next
		// Update.
		switch (alien) {
		case "glue":
			return new TimeSpan (4, 00, 0);
		case "stasis":
			return new TimeSpan (24, 0, 0);
		case "attract":
			return new TimeSpan (2, 0, 0);
		case "platform":
			return new TimeSpan (12, 0, 0);
		case "gravity":
			return new TimeSpan (4, 0, 0);
		case "shield":
			return new TimeSpan (8, 0, 0);
		case "speaker":
			return new TimeSpan (1, 0, 0);
		case "timebomb":
			return new TimeSpan (1, 0, 0);
		default:
			return new TimeSpan(0);
		}
	}

	// Set the animation state based on the current state
	void SetAnimationState() {
		// Clears any pending Next so a queued trigger cannot move past the clip played below.
		m_animator.ResetTrigger("Next");
		switch (m_state) {
		case TubeControllerState.Locked:
			m_animator.Play("Tube Locked", 0, 1f);
			break;
		case TubeControllerState.Empty:
			m_animator.Play("Empty Tube", 0, 1f);
			break;
		case TubeControllerState.Growing:
			// The growth fraction doubles as the clip's normalized time, so the pod's look matches
			// progress.
			m_animator.Play("Grow Alien", 0, m_timer);
			break;
		case TubeControllerState.Grown:
			m_animator.Play("Grown Alien", 0, 1f);
			break;
		}
		// Every state set here is persisted at once.
		SaveState();
	}

	// Save off the state of the tube
	void SaveState() {
		// Save the state of this tube/pod
		string stateKey = "tubes/" + tubeIndex + "/state";
		PlayerPrefs.SetInt(stateKey, (int) m_state);

		// If the tube is growing or has already been completed we need to save which item it had in it
		if (m_state == TubeControllerState.Growing || m_state == TubeControllerState.Grown) {
			string alienKey = "tubes/" + tubeIndex + "/alien";
			PlayerPrefs.SetString(alienKey, m_alien);
		}
		// If it's still growing we need to save how long it'll take till finished
		if (m_state == TubeControllerState.Growing) {
			string timeKey = "tubes/" + tubeIndex + "/time";
			PlayerPrefs.SetString(timeKey, m_growCompleteTime.ToString());
		}
		// Flushes to disk so progress survives the app being killed.
		PlayerPrefs.Save ();
	}

	// Handle pointer (mouse) clicks on this tube/pod 
	public void OnPointerClick(PointerEventData eventData) {
		switch (m_state) {
		    // If the tube is locked show locked prompt
		case TubeControllerState.Locked:
			GetComponentInParent<TubeMenuController>().ShowUnlockDialog(this);
			break;
		    // If the tube is empty show the tube growth options
		case TubeControllerState.Empty:
			GetComponentInParent<TubeMenuController>().ShowTubeDialog(this);
			break;
		    // If the tube is already growing then show the growth dialog
		case TubeControllerState.Growing:
			GetComponentInParent<TubeMenuController>().ShowGrowthDialog(this);
			break;
		    // If the alien is already grown collect it and add it to the player's inventory
		case TubeControllerState.Grown:
			// The alien and time keys are left stored. They are only read back when the state is
			// Growing or Grown.
			StoreData.IncrementInventory(m_alien, 1, false);
			m_state = TubeControllerState.Empty;
			// Next moves the animator from the grown clip to the empty one.
			m_animator.SetTrigger("Next");
			m_forcedGrow = false;
			SaveState();
			break;
		default:
			break;
		}
	}

	// Update growing timer & handle completion of growth
	void Update () {
		if (m_state == TubeControllerState.Growing) {
			long now = DateTime.Now.Ticks;
			
			// Completion uses the device's local wall clock, so changing the clock moves the
			// finish.
			if (now > m_growCompleteTime) {     
				Debug.Log("GROWN "+ m_timer);          
				// If we've finished retrieve the new alien
				m_state = TubeControllerState.Grown;
				// Fill froze the animator, and Update scrubbed it with Play. Speed is restored so
				// the Next transition can play.
				m_animator.speed = 1f;
				m_animator.SetTrigger("Next");
				m_timerText.gameObject.SetActive(false);
				SaveState();
			}
			// Otherwise update the timing text and current end time
			else {
				TimeSpan timeLeft = new TimeSpan(m_growCompleteTime - now);
				m_timer = 1f - ((float) timeLeft.TotalSeconds / m_growthTime);

				m_animator.Play("Grow Alien", 0, m_timer);
				m_timerText.gameObject.SetActive(true);
				// Shows the remaining seconds as a raw float. For example, 0.75 of 14400 s shows
				// "3600".
				m_timerText.text = ((1f-m_timer) * m_growthTime).ToString();
			}
		}
	}

	// Called when the tube is unlocked
	public void Unlock() {
		m_state = TubeControllerState.Empty;

		SetAnimationState();
	}

	// Called when the tube is filled with a given alien id
	public void Fill(string item) {
		m_alien = item;
		m_timer = 0f;
		TimeSpan timeSpan = GetGrowthTime(item);
		m_growthTime = (float) timeSpan.TotalSeconds;
		// One tick is 100 ns. A 4-hour alien ends now + 144,000,000,000 ticks.
		m_growCompleteTime = timeSpan.Ticks +	DateTime.Now.Ticks;
		m_state = TubeControllerState.Growing;
		// The animator is frozen. Update positions the growth clip itself every frame.
		m_animator.speed = 0;

		// This reads m_growCompleteTime, so it must come after the end time is set.
		CreateNotification();
		SetAnimationState();
	}

	// Create a notification for when the pod/tube is done growing
	void CreateNotification() {
		DateTime growthCompleteDate = new DateTime (m_growCompleteTime);
		System.Collections.Generic.Dictionary<string, string> data = new System.Collections.Generic.Dictionary<string, string>();
		data ["tube"] = tubeIndex.ToString();
	}

	void ClearNotification() {
	}
		
	void CancelNotification(){
	}

	public void SpeedGrowth() {
		// m_growCompleteTime - (m_growCompleteTime - now) reduces to now, so the next Update marks
		// the pod Grown.
		m_growCompleteTime = m_growCompleteTime - (m_growCompleteTime - DateTime.Now.Ticks);
		float timeLeft = 1 - m_timer;
		// This makes m_timer exactly 1.
		m_timer += timeLeft;
		m_forcedGrow = false;
		CancelNotification ();
		SaveState();
	}
	// Speed up growth by a given # of hours
	public void SpeedGrowth(int numHours) {
		// Only do this if the pod is still growing
		if (m_state != TubeControllerState.Growing) {
			return;
		}
		// If the new end is already past, the next Update completes growth. Otherwise Update
		// recomputes m_timer, replacing the 1 set below.
		m_growCompleteTime = m_growCompleteTime - TimeSpan.FromHours(numHours).Ticks;
		float timeLeft = 1 - m_timer;
		m_timer += timeLeft;
		m_forcedGrow = false;
		CancelNotification ();
		SaveState();
	}
}
