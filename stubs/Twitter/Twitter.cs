// Stand-in for the Twitter sharing plugin (namespace Twitter) that TwitterHandler calls: each request
// answers with success on the next frame, and a tweet is written to the log; nothing is sent anywhere.
using System.Collections;
using UnityEngine;

namespace Twitter
{
    public delegate void RequestTokenCallback(bool success, RequestTokenResponse response);
    public delegate void AccessTokenCallback(bool success, AccessTokenResponse response);
    public delegate void PostTweetCallback(bool success);

    public class RequestTokenResponse
    {
        public string Token { get; set; }
    }

    public class AccessTokenResponse
    {
        public string UserId { get; set; }
        public string ScreenName { get; set; }
        public string Token { get; set; }
        public string TokenSecret { get; set; }
    }

    public static class API
    {
        public static IEnumerator GetRequestToken(string consumerKey, string consumerSecret, RequestTokenCallback callback)
        {
            yield return null;
            callback(true, new RequestTokenResponse { Token = "request-token" });
        }

        public static void OpenAuthorizationPage(string requestToken)
        {
            Debug.Log("[twitter] would open the authorization page for " + requestToken);
        }

        public static IEnumerator GetAccessToken(string consumerKey, string consumerSecret, string requestToken, string pin, AccessTokenCallback callback)
        {
            yield return null;
            callback(true, new AccessTokenResponse { UserId = "1", ScreenName = "player", Token = "access-token", TokenSecret = "access-secret" });
        }

        public static IEnumerator PostTweet(string text, Texture2D texture, string consumerKey, string consumerSecret, AccessTokenResponse response, PostTweetCallback callback)
        {
            yield return null;
            string picture = texture != null ? texture.width + "x" + texture.height + " picture" : "no picture";
            Debug.Log("[twitter] would post \"" + text + "\" with " + picture);
            callback(true);
        }
    }
}
