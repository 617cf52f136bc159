using Twitter;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Example Twitter handler.
/// This is examplary code for posting ScreenShot& status(with a proper text) into Twitter.
/// This script checks &load previous OAuth Token(/Secret) info for Authorization(via PlayerPrefs), 
/// so you can change the scene without redundant process of Authorization.
/// NOTE: this is just an example.
/// </summary>
public class TwitterHandler : MonoBehaviour
{
    /// <summary>
    /// These keys are written in OnAccessTokenCallback and read back in LoadTwitterUserInfo.
    /// Renaming one drops the saved session for existing installs.
    /// </summary>
    const string PLAYER_PREFS_TWITTER_USER_ID = "TwitterUserID";
    const string PLAYER_PREFS_TWITTER_USER_SCREEN_NAME = "TwitterUserScreenName";
    const string PLAYER_PREFS_TWITTER_USER_TOKEN = "TwitterUserToken";
    const string PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET = "TwitterUserTokenSecret";

	/// <summary>
	/// Assigned in Start, so it stays null until this component's Start has run.
	/// </summary>
	public static TwitterHandler Instance;

    public Text PinField;
    public Text PostField;
    public Text DefaultTweetField;

	public string CONSUMER_KEY;
	public string CONSUMER_SECRET;

    /// previous(saved) oauth token info.
    RequestTokenResponse m_RequestTokenResponse;
    /// <summary>
    /// Set by LoadTwitterUserInfo in Start, so it is not null afterwards. With nothing saved, its
    /// fields hold the empty strings that PlayerPrefs.GetString returns for missing keys.
    /// </summary>
    AccessTokenResponse m_AccessTokenResponse;

    void Start()
    {
		Instance = this;

        // if you have saved Oauth Token info, then you don't have to do authentication process again.(in case you come back in the scene. (ex -> back from another scene ) )
        LoadTwitterUserInfo();
    }

    public bool IsTwitterConnected()
    {
        // A non-empty screen name counts as connected, whether it was restored from PlayerPrefs or
        // came from the last access-token exchange.
        return m_AccessTokenResponse.ScreenName != string.Empty;
    }

    #region Twitter Authentication Process(0. Request Token 1. User authorization 2. Access Token)
    /// <summary>
    /// Step 0.) Request Token.
    /// Before requesting "User authorization", You need to get Request Token from Twitter 
    /// </summary>
    public void GetRequestToken()
    {
        // On success, the callback stores the request token and opens the authorization page,
        // where the user gets the PIN that SubmitPin sends.
        StartCoroutine(Twitter.API.GetRequestToken(CONSUMER_KEY, CONSUMER_SECRET, new Twitter.RequestTokenCallback(this.OnRequestTokenCallback)));
    }

    /// <summary>
    /// Step 2.) Get Access Token.
    /// After successful user authorization, you can get PIN code from the page.
    /// Then you can get Oauth-Token&Token-Secret from Twitter by using following method.
    /// </summary>
    public void SubmitPin()
    {
        // GetRequestToken must have succeeded first, because m_RequestTokenResponse is only set in
        // OnRequestTokenCallback.
        StartCoroutine(Twitter.API.GetAccessToken(CONSUMER_KEY, CONSUMER_SECRET, m_RequestTokenResponse.Token, PinField.text, new Twitter.AccessTokenCallback(this.OnAccessTokenCallback)));
    }
    #endregion

    /// <summary>
    /// post text and a texture to Twitter.
    /// </summary>  
    public void PostToTwitter(Texture2D texture)
    {
        // An empty post field sends the default text; the field itself is kept for later posts.
        Text post = PostField;
        if (post.text == string.Empty)
            post = DefaultTweetField;

        StartCoroutine(Twitter.API.PostTweet(post.text, texture,
                                        CONSUMER_KEY, CONSUMER_SECRET, m_AccessTokenResponse, new Twitter.PostTweetCallback(this.OnPostTweet)));
    }

    /// <summary>
    /// Loads the saved Twitter oauth token info, so you can keep previous session.
    /// </summary>
    void LoadTwitterUserInfo()
    {
        // A fresh object is built on each load, so values from a previous session are never merged
        // in.
        m_AccessTokenResponse = new AccessTokenResponse();

        m_AccessTokenResponse.UserId = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_ID);
        m_AccessTokenResponse.ScreenName = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME);
        m_AccessTokenResponse.Token = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_TOKEN);
        m_AccessTokenResponse.TokenSecret = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET);

        // This check only decides whether to log. The loaded values are kept even when some are
        // empty.
        if (string.IsNullOrEmpty(m_AccessTokenResponse.Token) == false && string.IsNullOrEmpty(m_AccessTokenResponse.ScreenName) == false &&
            string.IsNullOrEmpty(m_AccessTokenResponse.Token) == false && string.IsNullOrEmpty(m_AccessTokenResponse.TokenSecret) == false)
        {
            string result = "LoadTwitterUserInfo - succeeded";
            result += "\n    UserId : " + m_AccessTokenResponse.UserId;
            result += "\n    ScreenName : " + m_AccessTokenResponse.ScreenName;

            print(result);
        }
    }

    /// <summary>
    /// This method is called when request token process has return.
    /// </summary>  
    /// <param name="response">Response.</param>
    void OnRequestTokenCallback(bool success, RequestTokenResponse response)
    {
        if (success)
        {
            string result = "OnRequestTokenCallback - succeeded";

            print(result);

            m_RequestTokenResponse = response;
            API.OpenAuthorizationPage(response.Token);
        }
        else
        {
            print("OnRequestTokenCallback - failed.");
        }
    }

    /// <summary>
    /// This method is called when access token process has return.
    /// </summary>  
    /// <param name="response">Response.</param>
    void OnAccessTokenCallback(bool success, AccessTokenResponse response)
    {
        if (success)
        {
            string result = "OnAccessTokenCallback - succeeded";
            result += "\n    UserId : " + response.UserId;
            result += "\n    ScreenName : " + response.ScreenName;

            print(result);

            // The in-memory token is replaced first so posting works at once. The saved keys let a
            // later Start restore the session without another PIN.
            m_AccessTokenResponse = response;

            PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_ID, response.UserId);
            PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME, response.ScreenName);
            PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_TOKEN, response.Token);
            PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET, response.TokenSecret);
        }
        else
        {
            print("OnAccessTokenCallback - failed.");
        }
    }

    /// <summary>
    /// This method is called when tweet post process has return.
    /// </summary>  
    void OnPostTweet(bool success)
    {
        print("OnPostTweet - " + (success ? "succedded." : "failed."));
    }
}
