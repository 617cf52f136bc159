using UnityEngine;
using UnityEngine.UI;

public class BlackFade : MonoBehaviour {

	private float alpha = 1;
	private float fadeSpeed = 1;
	private Image blackFade;
	private bool isFading;
	private string nextLevelToLoad = string.Empty;
	
	public static BlackFade Instance;
	/// <summary>
	/// Only the first instance persists across loads; later copies destroy themselves.
	/// </summary>
	void Start(){
        if (Instance == null) {

            DontDestroyOnLoad(this.gameObject);

            blackFade = gameObject.GetComponent<Image>();
            Instance = this;
            StartFadingIn();
        } else {
            Destroy(this.gameObject);
        }
	}
	public void StartFadingOut(string levelToLoad){
        // The sign sets direction: positive darkens toward 1 and negative clears toward 0.
        fadeSpeed = Mathf.Abs(fadeSpeed);
        nextLevelToLoad = levelToLoad;
        isFading = true;
        alpha = 0;
	}

	void StartFadingIn(){
		fadeSpeed = -Mathf.Abs(fadeSpeed);
        alpha = 1;
        isFading = true;
	}

	void Update(){
		if(isFading){
			//If the alpha is fading, multiply fadespeed and deltatime to alpha
			alpha += fadeSpeed * Time.deltaTime;

			//If the alpha is less than 0 and we're fading in, then don't fade anymore
			if(alpha < 0){
				alpha = 0;
				isFading = false;
			}
			//If the alpha is greater than 1 and we're fading out, then load the level, start fading back in, and stop fading
			else if(alpha > 1){
				alpha = 1;
				isFading = false;
				// The level loads at full black, so the switch is never visible.
				Application.LoadLevel(nextLevelToLoad);
				StartFadingIn();
			}
			//Make the black fade semi-transparent
			blackFade.color = new Color(0,0,0,alpha);
		}
	}
    
}
