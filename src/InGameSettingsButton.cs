/*
 * Instantiates the settings popup under the given canvas transform, then resets its local position
 * and scale so it sits centred at unit size.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameSettingsButton : MonoBehaviour {

    public GameObject SettingsPrefab;
    public Transform CanvasObject;
    public void OpenSettings()
    {
        //create the popup
        GameObject newPopup = Instantiate(SettingsPrefab);
        newPopup.transform.parent = CanvasObject.transform;
        newPopup.transform.localPosition = Vector3.zero;
        newPopup.transform.localScale = new Vector3(1, 1, 1);
    }
}
