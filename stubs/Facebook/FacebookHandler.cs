// Stand-in for the game's wrapper over the Facebook sharing service, which is absent: the post is
// accepted and written to the log; nothing is sent anywhere.
using UnityEngine;

public class FacebookHandler : MonoBehaviour
{
    public void PostImageAndStatusUpdate(string text, Texture2D image)
    {
        string picture = image != null ? image.width + "x" + image.height + " picture" : "no picture";
        Debug.Log("[facebook] would post \"" + text + "\" with " + picture);
    }
}
