using System.Collections.Generic;

/// <summary>
/// The game's texts by key. Only English is here; an unknown key reads as itself.
/// </summary>
public class Localization
{
    static Localization s_instance;

    Dictionary<string, string> m_texts = new Dictionary<string, string>
    {
        { "TUBES_TAP", "Speed up?" },
        { "TUBES_COLLECT", "Collect!" },
    };

    public static Localization Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new Localization();
            }
            return s_instance;
        }
    }

    public string GetText(string key)
    {
        string text;
        return m_texts.TryGetValue(key, out text) ? text : key;
    }
}
