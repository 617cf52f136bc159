/*
 * Wraps Unity Ads so that the caller learns through the AdPlayback delegate whether an ad was
 * played. If no ad can be shown, it shows an offline pop-up instead.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class Advertiser : MonoBehaviour
{
  /// <summary>
  /// Receives true once an ad finishes showing, and false when no ad could be shown or the ad was
  /// cancelled.
  /// </summary>
  public System.Action<bool> AdPlayback;

  public GameObject OfflinePrefab;

  private void Start()
  {
    if (Advertisement.isSupported)
    {
      // Initialisation runs only on platforms where Unity Ads is supported. CanShowAd also checks
      // isSupported, so unsupported platforms never try to show an ad.
      Advertisement.Initialize("UNITY_ADS_GAME_ID", false);
    }
  }

  public static bool CanShowAd()
  {
    return Advertisement.isSupported && Advertisement.IsReady();
  }

  private void DebugAdvertisements()
  {
    if (!Advertisement.isSupported)
    {
      Debug.LogWarning("Advertisement not supported!");
    }

    if (!Advertisement.IsReady())
    {
      Debug.LogWarning("Advertisement not ready!");
    }
  }

  public void ShowAd()
  {
    Debug.Log("Showing Ad");
    if (CanShowAd())
    {
      ShowOptions options = new ShowOptions();
      // The callback reports true for every ShowResult value, whether the ad finished, was skipped
      // or failed. The result is only logged.
      options.resultCallback = (ShowResult result) => {
        Debug.Log(result.ToString());
        if (AdPlayback != null)
        {
          AdPlayback(true);
        }
      };

      Advertisement.Show(null, options);
    }
    else
    {
      DebugAdvertisements();
      if (AdPlayback != null)
      {
        AdPlayback(false);
      }
      GameObject offlinePopUp = Instantiate(OfflinePrefab);
      // The pop-up is placed under the first child of the object named "_FinalCanvas", so that
      // object must exist with at least one child.
      offlinePopUp.transform.SetParent(GameObject.Find("_FinalCanvas").transform.GetChild(0));
      // SetParent keeps the world transform by default, which changes the local scale. The scale
      // and anchored position are then reset so the pop-up appears at its normal size, centred.
      offlinePopUp.transform.localScale = Vector3.one;
      offlinePopUp.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
    }
  }

  public void CancelAd()
  {
    if (AdPlayback != null)
    {
      AdPlayback(false);
    }
  }
}
