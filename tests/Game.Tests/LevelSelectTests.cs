/*
 * Drives the level select scene through the test harness. Each test seeds saved progress, prefs or
 * static settings, opens the scene, then clicks, taps or drags, and checks which objects are
 * shown, which scene is loaded and what was saved or logged. OpenLevelSelect and Shown are the
 * shared helpers. Planet1 is the path prefix under which the first planet's level buttons and star
 * counter are found. Tests that change static settings such as GameMode.Active or
 * Application.internetReachability restore them in a finally block, so they do not leak into later
 * tests.
 */
using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The level select: planets and levels (I2), planet unlock (I3), reset (I6), characters (I7), sharing (H4).</summary>
public class LevelSelectTests : World
{
    static void OpenLevelSelect()
    {
        Driver.LoadScene(Scenes.First);
        Driver.LoadScene(Scenes.LevelSelect);
        // Runs 0.2 s of frames so that the cloned level buttons exist before tests look them up.
        Driver.Run(0.2f);
    }

    static bool Shown(string path)
    {
        GameObject found = GameObject.Find(path);
        // Returns false both when nothing matches the path and when the object is inactive in the
        // hierarchy.
        return found != null && found.activeInHierarchy;
    }

    static string Planet1 = "LevelSelect/PlanetMenu/Planet 1/";

    [Fact]
    public void AnOpenLevelLoadsWithItsKeyWhileOneBeyondTheFurthestStaysLocked()
    {
        // Two stars on key "1-0", the first level. The checks below expect Star2 shown, Star3
        // hidden, Level2 open and Level3 locked, so only one level past the furthest played is
        // open.
        SaveManager.SetStars("1-0", 2, true);
        // Registers a scene under "Level 1-2" with a single root object, so that loading it can be
        // checked by name.
        Driver.RegisterScene("Level 1-2", () => Scenes.Make("Level 1-2 Root"));
        OpenLevelSelect();

        Assert.True(Shown(Planet1 + "Level1/LevelButton(Clone)/Star2"));
        Assert.False(Shown(Planet1 + "Level1/LevelButton(Clone)/Star3"));
        Assert.False(Shown(Planet1 + "Level2/LevelButton(Clone)/Lock"));
        Assert.True(Shown(Planet1 + "Level3/LevelButton(Clone)/Lock"));
        Assert.Equal("2/30", GameObject.Find(Planet1 + "StarCounter/Count").GetComponent<TextMesh>().text);

        Host.Click("Level3");
        Driver.Run(2f);
        // Clicking the locked Level3 must load nothing: after two seconds the level select is
        // still the loaded scene.
        Assert.Equal(Scenes.LevelSelect, Application.loadedLevelName);

        Host.Click("Level2");
        Driver.Run(2f);
        // Level keys are zero-based while scene names are one-based. The second button loads
        // "Level 1-2" and sets the current key to "1-1".
        Assert.Equal("Level 1-2", Application.loadedLevelName);
        Assert.Equal("1-1", SaveManager.CurrentLevelKey);
    }

    [Fact]
    public void TimeModeShowsTheTrophyOfALevelWithABestTimeInsteadOfItsStars()
    {
        SaveManager.SetStars("1-0", 3, true);
        SaveManager.CurrentLevelKey = "1-0";
        // SetTime takes no key, so the best time of 42 goes to the current key, which is set to
        // "1-0" just above.
        SaveManager.SetTime(42, true);
        // GameMode.Active is static, so it is reset to STANDARD in the finally block even when an
        // assert fails.
        GameMode.Active = GameMode.GameType.TIME;
        try
        {
            OpenLevelSelect();

            Assert.True(Shown(Planet1 + "Level1/LevelButton(Clone)/Trophy"));
            Assert.False(Shown(Planet1 + "Level1/LevelButton(Clone)/Star1"));
            Assert.False(Shown(Planet1 + "Level2/LevelButton(Clone)/Trophy"));
            // In this mode the counter reads "1/10" although the level has three stars, so it
            // counts trophies, not stars.
            Assert.Equal("1/10", GameObject.Find(Planet1 + "StarCounter/Count").GetComponent<TextMesh>().text);
        }
        finally
        {
            GameMode.Active = GameMode.GameType.STANDARD;
        }
    }

    [Fact]
    public void BackFromALevelTheShipMenuMarksTheLevelLastPlayed()
    {
        OpenLevelSelect();
        // Sets the last level played after the first load, then loads the level select again so
        // that the new value is picked up.
        BackEnd.instance.lastLevelPlayed = "Level 2-3";
        Driver.LoadScene(Scenes.LevelSelect);
        Driver.Run(0.2f);

        GameObject icon = GameObject.Find("LastLevelIcon");
        Assert.NotNull(icon);
        Assert.Equal(new Vector3(0, 47, 0), icon.transform.position);
        // Level 2-3 is on the second planet, so the camera controller's zero-based planet index is
        // expected to be 1.
        Assert.Equal(1, Object.FindObjectOfType<PlanetCameraController>().currentPlanetIndex);
    }

    [Fact]
    public void BuyingALockedPlanetUnlocksItForGood()
    {
        // Grants exactly one planet's price in coins, so a successful purchase leaves the balance
        // at 0.
        StoreData.IncrementInventory(Currencies.Coins, Scenes.PlanetPrice);
        OpenLevelSelect();
        Host.Click("MapButton");

        Host.Click("Planet 2 Icon");
        Assert.True(Shown("Canvas/UnlockPlanetDialog"));
        // While Planet 2 is locked, its icon opens the unlock dialog with the camera at (100, 20,
        // -10). Once it is unlocked, the same click puts the camera at (0, 40, -11) instead.
        Assert.Equal(new Vector3(100, 20, -10), Camera.main.transform.position);

        Host.Click("UnlockPlanet");
        // One frame lets the dialog close before its visibility is checked.
        Driver.Step();
        Assert.False(Shown("Canvas/UnlockPlanetDialog"));
        Assert.Equal(0, StoreData.InventoryCount(Currencies.Coins));
        // Reads persistent.dat in the data folder to show that the unlock was written to the file,
        // not only held in memory.
        Assert.Contains("unlock_planet_Planet 2", File.ReadAllText(Path.Combine(DataFolder, "persistent.dat")));

        Host.Click("Planet 2 Icon");
        Assert.Equal(new Vector3(0, 40, -11), Camera.main.transform.position);
    }

    [Fact]
    public void ResetStatsDeletesTheShownLevelsKeysAndReloads()
    {
        // Seeds two keys under the "Level 2-10" prefix and one under another prefix. The reset
        // must delete only the first two.
        PlayerPrefs.SetInt("profile/Level 2-10/stars", 3);
        PlayerPrefs.SetInt("profile/Level 2-10/score", 900);
        PlayerPrefs.SetInt("profile/Other/stars", 1);
        OpenLevelSelect();
        // Kept to prove the scene reloaded. Unity's overloaded == makes a destroyed object compare
        // equal to null, which Assert.Null would not see, hence Assert.True(before == null).
        GameObject before = GameObject.Find("LevelSelect");

        Host.Click("ResetStatsButton");
        Driver.Run(2f);

        Assert.False(PlayerPrefs.HasKey("profile/Level 2-10/stars"));
        Assert.False(PlayerPrefs.HasKey("profile/Level 2-10/score"));
        Assert.True(PlayerPrefs.HasKey("profile/Other/stars"));
        Assert.True(before == null);
        Assert.Equal(Scenes.LevelSelect, Application.loadedLevelName);
    }

    [Fact]
    public void OnlyTheCurrentShipMenuShowsAndTakesTaps()
    {
        OpenLevelSelect();
        Assert.False(Shown("CharacterSelector"));

        Host.Click("NextMenu");
        Driver.Step();
        Assert.True(Shown("CharacterSelector"));
        // With the character menu current, a tap at (-8, 7) is expected to leave the level select
        // loaded, so the menu not shown takes no input.
        Host.Tap(new Vector2(-8, 7));
        Driver.Run(2f);
        Assert.Equal(Scenes.LevelSelect, Application.loadedLevelName);
    }

    [Fact]
    public void SwipingTheCarouselPicksTheNextCharacterAndThePostcardShows()
    {
        OpenLevelSelect();
        Host.Click("NextMenu");
        Driver.Run(0.5f);
        Assert.Equal("Pilot", GameObject.Find("CharacterName").GetComponent<TextMesh>().text);
        SpriteRenderer postcard = GameObject.Find("Postcard").GetComponent<SpriteRenderer>();
        Assert.Equal("Postcard", postcard.sprite.name);
        Assert.Equal(new Vector3(-4, -2, 0), postcard.transform.localPosition);

        // A left-to-right drag along y = -100 moves the carousel from Pilot to Engineer and also
        // sets the back end's active character. The reverse drag returns to Pilot.
        Host.Drag(new Vector2(-3, -100), new Vector2(3, -100), 0.2f);
        Driver.Run(1f);
        Assert.Equal("Engineer", GameObject.Find("CharacterName").GetComponent<TextMesh>().text);
        Assert.Equal("Engineer", BackEnd.instance.activeCharacter.Name);

        Host.Drag(new Vector2(3, -100), new Vector2(-3, -100), 0.2f);
        Driver.Run(1f);
        Assert.Equal("Pilot", BackEnd.instance.activeCharacter.Name);
    }

    [Fact]
    public void SharingPostsTheScreenshotWithTheTextToFacebookAndTwitter()
    {
        OpenLevelSelect();
        Host.Click("ShareButton");
        Driver.Run(0.5f);
        Host.Click("ScreenShotImage");
        Driver.Step();
        Host.Click("PostToFacebook");
        Host.Click("PostToTwitter");
        Driver.Run(0.1f);
        // Posting to Twitter before connecting logs a failure. The connect and PIN clicks then log
        // the account in as "player", after which the same button posts.
        Assert.Contains("OnPostTweet - failed.", Driver.Log);
        Host.Click("ConnectTwitter");
        Driver.Run(0.1f);
        Host.Click("SubmitPin");
        Driver.Run(0.1f);
        Host.Click("PostToTwitter");
        Driver.Run(0.1f);
        // Editing the text field changes what the next tweet carries. The earlier Facebook and
        // Twitter posts used the default text.
        GameObject.Find("TextToPost").GetComponent<Text>().text = "My tower";
        Host.Click("PostToTwitter");
        Driver.Run(0.1f);

        // Each expected log line names the network, the text and the 768x1024 screenshot; three
        // posts are checked in all.
        Assert.Contains("[twitter] would post \"My tower\" with 768x1024 picture", Driver.Log);
        Assert.Contains("[facebook] would post \"Look at the tower I built!\" with 768x1024 picture", Driver.Log);
        Assert.Contains("[twitter] would post \"Look at the tower I built!\" with 768x1024 picture", Driver.Log);
        Assert.Equal("player", PlayerPrefs.GetString("TwitterUserScreenName"));
    }

    [Fact]
    public void OfflineTheShareWindowStaysShutAndThePopupShows()
    {
        OpenLevelSelect();
        // Set only around the share clicks and restored in the finally block, because the setting
        // is static and later tests expect a network.
        Application.internetReachability = NetworkReachability.NotReachable;
        try
        {
            Host.Click("ShareButton");
            Driver.Run(0.5f);
            Host.Click("ScreenShotImage");
            Driver.Step();
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        Assert.False(Shown("SharingMenu"));
        Assert.True(Shown("OfflinePopup(Clone)"));
    }
}
