// Stand-in for the Twitter sharing plugin (namespace Twitter) that TwitterHandler calls: it issues request
// tokens, gives an access token only for a request token it issued and a PIN, and posts a tweet (writes it to the
// log) only with an access token it issued, in this start or an earlier one (it keeps its own record of them in the
// saved-data folder); each request answers on the next frame, any other one with the failure the callbacks take.
// Nothing is sent anywhere.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        static readonly HashSet<string> s_requestTokens = new HashSet<string>();

        /// <summary>The access tokens issued so far, one a line, beside the saved data.</summary>
        static string AccessTokenRecord { get { return Path.Combine(Application.persistentDataPath, "TwitterAccessTokens.txt"); } }

        static bool Issued(string accessToken)
        {
            return File.Exists(AccessTokenRecord) && File.ReadAllLines(AccessTokenRecord).Contains(accessToken);
        }

        public static IEnumerator GetRequestToken(string consumerKey, string consumerSecret, RequestTokenCallback callback)
        {
            yield return null;
            string token = "request-token-" + (s_requestTokens.Count + 1);
            s_requestTokens.Add(token);
            callback(true, new RequestTokenResponse { Token = token });
        }

        public static void OpenAuthorizationPage(string requestToken)
        {
            Debug.Log("[twitter] would open the authorization page for " + requestToken);
        }

        public static IEnumerator GetAccessToken(string consumerKey, string consumerSecret, string requestToken, string pin, AccessTokenCallback callback)
        {
            yield return null;
            if (requestToken == null || !s_requestTokens.Contains(requestToken) || string.IsNullOrEmpty(pin))
            {
                callback(false, null);
                yield break;
            }
            string token = "access-token-" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Application.persistentDataPath);
            File.AppendAllText(AccessTokenRecord, token + Environment.NewLine);
            callback(true, new AccessTokenResponse { UserId = "1", ScreenName = "player", Token = token, TokenSecret = "access-secret" });
        }

        public static IEnumerator PostTweet(string text, Texture2D texture, string consumerKey, string consumerSecret, AccessTokenResponse response, PostTweetCallback callback)
        {
            yield return null;
            if (response == null || response.Token == null || !Issued(response.Token))
            {
                callback(false);
                yield break;
            }
            string picture = texture != null ? texture.width + "x" + texture.height + " picture" : "no picture";
            Debug.Log("[twitter] would post \"" + text + "\" with " + picture);
            callback(true);
        }
    }
}
