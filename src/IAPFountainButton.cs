/*
 * Initializes the purchaser, then opens either the purchase popup or the offline popup under the
 * _IAPPanel object, copying the scale and anchored position from whichever prefab was chosen.
 */
using UnityEngine;

public class IAPFountainButton : MonoBehaviour {

    public GameObject IAPPopupPrefab;
    public GameObject OfflinePrefab;

    public void OnPressed()
    {
        Purchaser.Initialize();
        GameObject go = (GameObject)Instantiate(Purchaser.IsInitialized() ? IAPPopupPrefab : OfflinePrefab);

        go.transform.SetParent(GameObject.Find("_IAPPanel").transform);
        go.transform.localScale = (Purchaser.IsInitialized() ? IAPPopupPrefab : OfflinePrefab).transform.localScale;
        go.transform.GetComponent<RectTransform>().anchoredPosition = (Purchaser.IsInitialized() ? IAPPopupPrefab : OfflinePrefab).GetComponent<RectTransform>().anchoredPosition;
    }
}
