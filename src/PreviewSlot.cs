/*
 * Each frame, copies the conveyor's preview bottle sprite into this Image, and hides the Image
 * when there is no sprite.
 */
using UnityEngine;
using UnityEngine.UI;


public class PreviewSlot : MonoBehaviour
{
	public Conveyor ConveyorObject;

	private Image _UISprite;
	private bool _IsEmpty;

	private void Start()
	{
		_UISprite = GetComponent<UnityEngine.UI.Image>();
	}

	private void Update()
	{
		_UISprite.sprite = ConveyorObject.GetPreviewSlotBottle();

		if (_UISprite.sprite == null)
		{
			_IsEmpty = true;
			// An Image with no sprite draws a plain rectangle, so the colour is made fully
			// transparent instead.
			_UISprite.color = new Color(0, 0, 0, 0);
		}
		else
		{
			_IsEmpty = false;
			_UISprite.color = Color.white;
		}
	}

}
