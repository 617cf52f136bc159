/*
 * Captures the screen into a texture and drives a sharing menu for it. TakePreview starts a
 * capture that waits for the end of the frame before reading pixels, and only a successful capture
 * sets PicReady, which ShowPreview needs. OpenShareWindow shows an offline popup when there is no
 * connection and otherwise opens the menu with the captured texture, and while it is open Update
 * keeps the game unpaused every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

public class ScreenShotPreview : MonoBehaviour
{
    public Texture2D _MadeTexture;
    byte[] _ImageByteArray;
    bool PicReady = false;
    public RawImage ScreenShotImage;        // to initialize the preview
    public GameObject SharingMenu;          // contains image and editable text
    public RawImage MenuPreview;           // The preview image
    public Text TextToPost;                 // The user can set this
    public Text AutoGenTextToPost;          // The auto generated text
    public GameObject OfflinePrefab;
    public GameObject OfflinePopupParent;
    bool _MenuOpened;           // set to true when menu is open 
    bool FacebookSent = false;
    /// <summary>
    /// Screen size is read when the component is created, so every capture uses that size.
    /// </summary>
    int width = Screen.width;
    int height = Screen.height;

    public FacebookHandler FBhandler;

    void Update()
    {
        if(_MenuOpened)
        {
                SingletonBehaviour<GamePause>.instance.KeepUnpaused();
            
        }
    }
	
    public void TakePreview()
    {
        StartCoroutine(TakeScreenshot());
    }

    public void ShowPreview()
    {
        if(PicReady)
        {
            ScreenShotImage.gameObject.SetActive(true);
            GetComponent<Animator>().Play("PreviewStartShowing");
        }
    }
    public void OpenShareWindow()
    {
        NetworkReachability internetStatus = Application.internetReachability;
        // The reachability value is compared by its enum name.
        if (internetStatus.ToString() == "NotReachable")
        {
            GameObject offlinePopup = Instantiate(OfflinePrefab, Vector3.zero, Quaternion.identity) as GameObject;
            offlinePopup.transform.SetParent(OfflinePopupParent.transform);
            offlinePopup.transform.localPosition = Vector3.zero;
            // The popup is placed at its parent's origin with unit scale.
            offlinePopup.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            _MenuOpened = true;
            MenuPreview.texture = _MadeTexture;
            SharingMenu.SetActive(true);
        }
    }

    public void CloseShareWindow()
    {  
        _MenuOpened = false;
        SharingMenu.SetActive(false);      
    }

    public void PostToFB()
    {
        var FinalText = string.Empty;
        if (TextToPost.text == string.Empty)
        {
            FinalText = AutoGenTextToPost.text;
        }
        else
        {
            FinalText = TextToPost.text;
        }
        // Uses the FacebookHandler found on this GameObject.
        GetComponent<FacebookHandler>().PostImageAndStatusUpdate(FinalText, _MadeTexture);
    }
    
    IEnumerator TakeScreenshot()
    {

        var tex = new Texture2D(width, height, TextureFormat.RGB24, false);

        // Pixels are read only after the frame has finished rendering.
        yield return new WaitForEndOfFrame();
        try
        {
            // take screenshot
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();
            // The previous capture is destroyed before being replaced.
            Destroy(_MadeTexture);
            _MadeTexture = tex;
            ScreenShotImage.texture = _MadeTexture;
            PicReady = true;
            
        }
        catch (System.Exception ex)
        {
            // A failed capture destroys the new texture and leaves the previous texture and
            // PicReady unchanged.
            Destroy(tex);
            Debug.Log(ex.Message);
        }
    }

}
