/*
 * Refreshes the PrefsText on the same object every frame, so the shown total follows changes
 * without explicit calls.
 */
using UnityEngine;

public class PrefsTextUpdater : MonoBehaviour
{
	private PrefsText _PrefsText;

	private void Start()
	{
		_PrefsText = GetComponent<PrefsText>();
	}

	private void Update()
	{
		if (_PrefsText != null)
		{
			_PrefsText.UpdateText();
		}
	}
}
