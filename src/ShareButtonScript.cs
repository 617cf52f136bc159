/*
 * At start, hides the iOS share image by disabling its Image component, and activates the Android
 * one.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareButtonScript : MonoBehaviour {

	public Image AndroidImage;
	public Image IOSImage;

	void Start () 
	{
		IOSImage.gameObject.GetComponent<Image>().enabled = false;
		AndroidImage.gameObject.SetActive(true);
	}
}
