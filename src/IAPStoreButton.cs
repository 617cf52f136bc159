/*
 * Initializes the purchaser, then opens the store popup if it reports initialized, or the offline
 * popup otherwise, under the first child of _FinalCanvas at unit scale, centred.
 */
using UnityEngine;

public class IAPStoreButton : MonoBehaviour {

    public GameObject IAPStorePopupPrefab;
    public GameObject OfflinePopupPrefab;

    public void OnPressed()
    {
        Purchaser.Initialize();
        GameObject go = (GameObject)Instantiate(Purchaser.IsInitialized() ? IAPStorePopupPrefab : OfflinePopupPrefab);

            go.transform.SetParent(GameObject.Find("_FinalCanvas").transform.GetChild(0));
            go.transform.localScale = Vector3.one;
            go.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
    }
}
