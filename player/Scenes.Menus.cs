/*
 * Registers the menu scene and three panels with Driver by name, then builds the menu scene in
 * code when it is asked for. BuildMenus makes one canvas with three screen-sized children. It
 * fills "Main" with the currency counters, the game mode tabs, the fountain lock, the achievements
 * button and the delete-data warning. It then hands "AchievementMenu" to BuildAchievementMenu and
 * hides it. The achievement menu is one scroll of stat panels, each filled by
 * MakeAchievementButton, and its tabs switch and scroll between those panels. The claim and unlock
 * panels are built with no parent and returned to whoever loads them.
 */
using System;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menus: currency and star counters, the game mode tabs, the achievements with their rewards, the
/// fountain lock and the delete-data warning; and the panels the game loads by name from Resources.
/// </summary>
public static partial class Scenes
{
    public const string Menus = "Menus";

    /// <summary>
    /// Index order matters: a stat at index i becomes achievement index i + 1, so "Rescued" is
    /// achievement 1.
    /// </summary>
    static readonly string[] s_statNames = { "Rescued", "Grown", "Used", "Activated" };
    /// <summary>
    /// Index 0, "Default", ends up as FizzieIndex -1 in MakeAchievementButton; the other eight map
    /// to 0 through 7.
    /// </summary>
    static readonly string[] s_fizzieNames = { "Default", "HuddleUp", "Gloop", "Radicola", "Zone", "O2Lite", "VitaRoot", "CherryBoom", "ZeroCool" };

    static void RegisterMenus()
    {
        // Only names and builders are stored here; each builder runs later, when Driver asks for
        // that scene or resource.
        Driver.RegisterScene(Menus, BuildMenus);
        Driver.RegisterResource("Panel_ClaimReward", BuildClaimRewardPanel);
        Driver.RegisterResource("Panel_UnlockTimed", () => BuildNoticePanel("Panel_UnlockTimed", "Timed mode unlocked"));
        Driver.RegisterResource("Panel_UnlockMystery", () => BuildNoticePanel("Panel_UnlockMystery", "Mystery mode unlocked"));
    }

    static void BuildMenus()
    {
        MakeCamera(5f);
        // The claim popup goes under the canvas's third child.
        Transform canvas = MakeCanvas("_FinalCanvas");
        Transform main = MakeUI("Main", canvas, Vector2.zero, new Vector2(Screen.width, Screen.height)).transform;
        Transform achievements = MakeUI("AchievementMenu", canvas, Vector2.zero, new Vector2(Screen.width, Screen.height), typeof(Image)).transform;
        MakeUI("Popups", canvas, Vector2.zero, new Vector2(Screen.width, Screen.height));

        // The counters are placed left to right at x = -300, 0 and 300. Each is named after its
        // enum value and shows that saved value.
        PrefsText.Data[] counters = { PrefsText.Data.Stars, PrefsText.Data.Coins, PrefsText.Data.Bills };
        for (int i = 0; i < counters.Length; i++)
        {
            GameObject counter = MakeText(counters[i].ToString(), main, new Vector2(-300 + 300 * i, 500), "").gameObject;
            counter.AddComponent<PrefsText>().DataToDisplay = counters[i];
            counter.AddComponent<PrefsTextUpdater>();
        }

        GameModeToggle[] tabs = new GameModeToggle[3];
        string[] tabNames = { "Tab Standard", "Tab Timed", "Tab Mystery" };
        // These arrays run parallel to tabNames by index: the second tab is "Tab Timed" with
        // GameType.TIME.
        GameMode.GameType[] types = { GameMode.GameType.STANDARD, GameMode.GameType.TIME, GameMode.GameType.SLOTS };
        for (int i = 0; i < tabs.Length; i++)
        {
            GameObject tab = MakeButton(tabNames[i], main, new Vector2(-200 + 200 * i, 350), null).gameObject;
            tabs[i] = tab.AddComponent<GameModeToggle>();
            tabs[i].TabType = types[i];
            tabs[i].OnTab = Sprite.Blank(tabNames[i] + " on", 1.8f, 0.7f);
        }
        // Only the mystery tab carries a lock, which goes once that mode is open.
        MakeUI("Lock", tabs[2].transform, Vector2.zero, new Vector2(40, 40), typeof(Image));
        // A tab's click first runs its own OnPressed, then SetSprite on each other tab in array
        // order. Pressing the middle tab therefore calls its OnPressed, then tab 0's SetSprite,
        // then tab 2's SetSprite.
        foreach (GameModeToggle tab in tabs)
        {
            GameModeToggle pressed = tab;
            tab.GetComponent<Button>().onClick.AddListener(pressed.OnPressed);
            foreach (GameModeToggle other in tabs)
                if (other != pressed) tab.GetComponent<Button>().onClick.AddListener(other.SetSprite);
        }

        GameObject fountain = MakeButton("FizzieFountain", main, new Vector2(0, 150), null).gameObject;
        MakeUI("FountainLock", fountain.transform, Vector2.zero, new Vector2(40, 40), typeof(Image)).AddComponent<LockCheck>();

        // The achievements root is shown here and hidden again at the end of BuildMenus, so this
        // button is the way to open it.
        GameObject openAchievements = MakeButton("Achievements", main, new Vector2(0, 0), null, () => achievements.gameObject.SetActive(true)).gameObject;
        openAchievements.GetComponent<Button>().spriteState = new SpriteState { pressedSprite = Sprite.Blank("Achievements lit", 1.6f, 0.6f) };
        AchievementButtonNotification blink = openAchievements.AddComponent<AchievementButtonNotification>();
        // This listener is added after the one that shows the achievements, so the notification's
        // OnPressed runs second.
        openAchievements.GetComponent<Button>().onClick.AddListener(blink.OnPressed);

        GameObject warning = MakeUI("DeleteDataWarning", main, new Vector2(0, -300), new Vector2(500, 300), typeof(Image));
        MakeText("WarningText", warning.transform, new Vector2(0, 60), "Delete all saved data?");
        GameObject yes = MakeButton("Yes", warning.transform, new Vector2(-100, -60), null).gameObject;
        // Only "Yes" acts on the data; "No" just hides the warning again.
        yes.GetComponent<Button>().onClick.AddListener(yes.AddComponent<DeleteDataWarning>().OnPressed);
        MakeButton("No", warning.transform, new Vector2(100, -60), null, () => warning.SetActive(false));
        // The warning starts hidden, and the DeleteData button below is what shows it.
        warning.SetActive(false);
        MakeButton("DeleteData", main, new Vector2(0, -150), null, () => warning.SetActive(true));

        // The achievement menu is built while its root is still active, then hidden on the next
        // line.
        BuildAchievementMenu(achievements);
        achievements.gameObject.SetActive(false);
    }

    /// <summary>Tabs for the four stats; each tab's panel lists the default fizzie and the eight, in one scroll.</summary>
    static void BuildAchievementMenu(Transform root)
    {
        const float buttonHeight = 100f;
        // With nine fizzies, each stat panel is 9 × 100 = 900 tall, so the scroll content is 900 ×
        // 4 = 3600.
        float menuHeight = buttonHeight * s_fizzieNames.Length;
        GameObject mask = MakeUI("AchievementMask", root, new Vector2(0, -100), new Vector2(800, 800), typeof(Mask), typeof(ScrollRect));
        RectTransform content = (RectTransform)MakeUI("AchievementScroll", mask.transform, Vector2.zero, new Vector2(800, menuHeight * s_statNames.Length)).transform;
        ScrollRect scroll = mask.GetComponent<ScrollRect>();
        scroll.content = content;
        AchievementMenuController controller = root.gameObject.AddComponent<AchievementMenuController>();

        RectTransform[] menus = new RectTransform[s_statNames.Length];
        AchievementTab[] tabs = new AchievementTab[s_statNames.Length];
        for (int stat = 0; stat < s_statNames.Length; stat++)
        {
            // The panels stack down the content at y = 0, -900, -1800 and -2700. This gives
            // ZoomToMenu a distinct place to scroll to for each panel.
            menus[stat] = (RectTransform)MakeUI(s_statNames[stat] + " Menu", content, new Vector2(0, -menuHeight * stat), new Vector2(800, menuHeight)).transform;
            for (int fizzie = 0; fizzie < s_fizzieNames.Length; fizzie++)
                MakeAchievementButton(menus[stat], stat, fizzie, new Vector2(0, -buttonHeight * fizzie));

            // The four tabs sit at x = -300, -100, 100 and 300.
            GameObject tab = MakeButton(s_statNames[stat] + " Tab", root, new Vector2(-300 + 200 * stat, 400), null).gameObject;
            tabs[stat] = tab.AddComponent<AchievementTab>();
            tabs[stat].Active = Sprite.Blank("tab on", 1.6f, 0.6f);
            // The sprite the button starts with is kept as the inactive look.
            tabs[stat].Inactive = tab.GetComponent<Image>().sprite;
            tabs[stat].Panel = menus[stat].gameObject;
            // The dot uses the same stat + 1 index as the buttons in its panel.
            MakeUI("Notify", tab.transform, new Vector2(70, 20), new Vector2(20, 20), typeof(Image)).AddComponent<AchievementTabNotify>().AchievementIndex = stat + 1;
            // Only the first stat's panel starts visible, which matches the first tab being
            // active.
            if (stat > 0) menus[stat].gameObject.SetActive(false);
        }
        for (int stat = 0; stat < tabs.Length; stat++)
        {
            // Each click runs in this order: the other tabs go inactive, this tab goes active,
            // then the scroll zooms to this tab's panel. The local copy of the panel keeps each
            // lambda on its own panel.
            Button button = tabs[stat].GetComponent<Button>();
            foreach (AchievementTab other in tabs)
                if (other != tabs[stat]) button.onClick.AddListener(other.MakeInactive);
            button.onClick.AddListener(tabs[stat].MakeActive);
            RectTransform menu = menus[stat];
            button.onClick.AddListener(() => controller.ZoomToMenu(menu));
        }
        // The controller's fields are filled by name, so these strings must match the field names
        // on AchievementMenuController.
        Set(controller, "m_achievementMenus", menus);
        Set(controller, "m_scroll", scroll);
        Set(controller, "m_scrollPanel", content);
        Set(controller, "m_maskPanel", (RectTransform)mask.transform);

        // The player's stars for the rescue total: one a tier.
        Transform stars = MakeUI("RescueStars", root, new Vector2(300, 400), new Vector2(200, 60)).transform;
        // Three stars, one for each level 0 to 2, at x = -60, 0 and 60.
        for (int level = 0; level < 3; level++)
        {
            GameObject star = MakeUI("Star" + (level + 1), stars, new Vector2(-60 + 60 * level, 0), new Vector2(50, 50));
            PlayerAchievementStar component = star.AddComponent<PlayerAchievementStar>();
            string[] looks = { "NotCollectable", "Collectable", "Collected" };
            for (int i = 0; i < looks.Length; i++)
                Set(component, "m_" + char.ToLower(looks[i][0]) + looks[i].Substring(1), MakeUI(looks[i], star.transform, Vector2.zero, new Vector2(50, 50), typeof(Image)));
            Set(component, "m_achievementId", "achievement/rescued");
            // Stat 1 is the same index that "Rescued" gets as stat + 1 in the panels above.
            Set(component, "m_statId", Achievements.AchievementStatAll(1));
            Set(component, "m_achievementLevel", level);
        }

        MakeButton("CloseAchievements", root, new Vector2(300, -550), null, () => root.gameObject.SetActive(false));
    }

    static void MakeAchievementButton(Transform menu, int stat, int fizzie, Vector2 position)
    {
        string name = s_statNames[stat] + " " + s_fizzieNames[fizzie];
        GameObject go = MakeUI(name, menu, position, new Vector2(800, 90), typeof(Image));
        AchievementButton button = go.AddComponent<AchievementButton>();
        // Subtracting one from the fizzie index gives "Default" -1, "HuddleUp" 0 and "ZeroCool" 7.
        button.FizzieIndex = fizzie - 1;
        button.AchievementIndex = stat + 1;
        button.ProgressBarMask = (RectTransform)MakeUI("ProgressBarMask", go.transform, new Vector2(-100, 0), new Vector2(30, 300), typeof(Mask), typeof(Image)).transform;
        button.Counter = MakeText("Counter", go.transform, new Vector2(150, 0), "");
        // The claim button's press goes straight to the AchievementButton's OnPressed.
        button.ClaimButton = MakeButton("Claim " + name, go.transform, new Vector2(320, 0), null, button.OnPressed);
    }

    static GameObject BuildClaimRewardPanel()
    {
        // The panel has no parent; whoever loads it by name places it.
        GameObject panel = MakeUI("Panel_ClaimReward", null, Vector2.zero, new Vector2(500, 400), typeof(Image), typeof(AudioSource));
        // The clip is one second long: 44100 samples, mono, at 44100 Hz.
        panel.GetComponent<AudioSource>().clip = AudioClip.Create("reward", 44100, 1, 44100, false);
        MakeText("Title", panel.transform, new Vector2(0, 120), "Reward");
        ClaimRewardPopup popup = panel.AddComponent<ClaimRewardPopup>();
        popup.Count = MakeText("Count", panel.transform, Vector2.zero, "");
        // OK calls DestroyAtEnd on the panel itself, so the whole popup goes.
        MakeButton("Reward OK", panel.transform, new Vector2(0, -120), null, panel.AddComponent<DestroyAtEnd>().DestroyMe);
        return panel;
    }

    /// <summary>
    /// Both unlock notices share this builder; the name is used for the object and as the prefix of
    /// its OK button.
    /// </summary>
    static GameObject BuildNoticePanel(string name, string text)
    {
        GameObject panel = MakeUI(name, null, Vector2.zero, new Vector2(500, 300), typeof(Image));
        MakeText("Text", panel.transform, new Vector2(0, 50), text);
        MakeButton(name + " OK", panel.transform, new Vector2(0, -80), null, panel.AddComponent<DestroyAtEnd>().DestroyMe);
        return panel;
    }
}
