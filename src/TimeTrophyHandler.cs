/*
 * Shows the saved best time for the current planet and level, and the timer's elapsed seconds, as
 * m:ss text once at Start. The player's time goes to both the lose screen's player label and the
 * win screen's best-time label.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeTrophyHandler : MonoBehaviour {

    public Text Won_BestTime;
    public Text Lose_TimeToBeat;
    public Text Lose_PlayerTime;

    public LevelTimeAttackText Timer;
	// Use this for initialization
	void Start () {
        int bestTime = SaveManager.GetTime(SaveManager.CurrentPlanet, SaveManager.CurrentLevel);
        int _minutes = bestTime / 60;
        int _seconds = bestTime % 60;
        string _timeText = string.Empty;
        _timeText += _minutes + ":";
        // Pads single-digit seconds, so 125 seconds becomes "2:05" and not "2:5".
        if (_seconds < 10)
        {
            _timeText += "0";
        }
        _timeText += _seconds;
        Lose_TimeToBeat.text = _timeText;
        _minutes = Timer.ElapsedTime / 60;
        _seconds = Timer.ElapsedTime % 60;
        _timeText = string.Empty;
        _timeText += _minutes + ":";
        if (_seconds < 10)
        {
            _timeText += "0";
        }
        _timeText += _seconds;
        Lose_PlayerTime.text = _timeText;
        Won_BestTime.text = _timeText;
	}
}
