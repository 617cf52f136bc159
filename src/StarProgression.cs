/*
 * Drives a level progress bar by resizing a mask's width as aliens are captured or lost, and swaps
 * an indicator sprite when the capture count crosses the first star threshold. Start reads the
 * three star thresholds from LevelScore, makes the third one fill the whole bar, and places the
 * Tier1 and Tier2 markers at matching widths. Update eases the shown width toward the target width
 * that CaptureAlien and LostAlien change. _Instance is set only at the end of Start.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class StarProgression : MonoBehaviour {

    private const float FULL_BAR_WIDTH = 69;
    private int            _TotalStarsForThisLevel;
    private float          _CurrentWidth;
    private float          _FloatingWidth;
    private float          _IncrementValuePerAlien;
    private int            _NumOfCapturedAliens;
    private RectTransform  _MaskRect;
    public  GameObject     LevelProgressionObject;
    public  Sprite         WonTexture;
    public  Sprite         LostTexture;
    public  Image          Indicator;
    public static StarProgression _Instance;
	// Use this for initialization
	void Start () {
        _TotalStarsForThisLevel = LevelScore.instance.starScores[2];
        // Bar width gained per alien, so reaching the third threshold fills all 69 units; with
        // starScores[2] = 10 each alien adds 6.9.
        _IncrementValuePerAlien = FULL_BAR_WIDTH / _TotalStarsForThisLevel;
        // Searches every transform under the parent by name, so Mask, Tier1 and Tier2 may sit
        // anywhere in that hierarchy; with a third threshold of 10 and a first of 3, Tier1 lands
        // at x = 20.7.
        foreach (Transform _child in gameObject.transform.parent.GetComponentsInChildren<Transform>())
        {
            if (_child.name == "Mask")
            {
                _MaskRect = _child.GetComponent<RectTransform>();
            }
            if (_child.name == "Tier1")
            {
                _child.localPosition = new Vector3(LevelScore.instance.starScores[0] * _IncrementValuePerAlien, _child.localPosition.y, 0);
            }
            else if (_child.name == "Tier2")
            {
                _child.localPosition = new Vector3(LevelScore.instance.starScores[1] * _IncrementValuePerAlien, _child.localPosition.y, 0);
            }
        }
        _Instance = this;
	}
	
	// Update is called once per frame
	void Update () {
        // The target moves in steps of one increment; the shown width only follows it here, and
        // the height stays at 100.
        if (_FloatingWidth != _CurrentWidth)
        {
            // Each frame the bar closes 2% of the gap to the target, so it fills smoothly.
            _FloatingWidth = Mathf.Lerp(_FloatingWidth, _CurrentWidth, 0.02f);
            _MaskRect.sizeDelta = new Vector2(_FloatingWidth, 100);
        }
	}

    public void CaptureAlien()
    {
        _NumOfCapturedAliens++;
        _CurrentWidth += _IncrementValuePerAlien;
        // The indicator shows WonTexture once the count reaches the first star threshold, and
        // LostAlien switches it back below that.
        if (_NumOfCapturedAliens >= LevelScore.instance.starScores[0])
        {
            Indicator.sprite = WonTexture;
        }
    }

    public void LostAlien()
    {
        // The count is floored at zero, and the width drops only when a captured alien was really
        // removed, so width and count stay in step.
        _NumOfCapturedAliens--;
        if (_NumOfCapturedAliens < 0)
        {
            _NumOfCapturedAliens = 0;
        }
        else
        {
            _CurrentWidth -= _IncrementValuePerAlien;
        }
        if (_NumOfCapturedAliens < LevelScore.instance.starScores[0])
        {
            Indicator.sprite = LostTexture;
        }
    }

    IEnumerator WaitTillDockLandsToShow()
    {
        yield return new WaitForSeconds(2);
        LevelProgressionObject.SetActive(true);
    }

}
