using UnityEngine;

/// <summary>
/// Holds what the menus and the levels hand each other across scene loads: the last level played
/// and its result, the chosen character and the postcard. One copy lives across loads.
/// </summary>
public class BackEnd : SingletonBehaviour<BackEnd>
{
    public string lastLevelPlayed = string.Empty;
    public int[] starScores = new int[3];
    public int score;
    public int stars;
    public Texture2D postcardTexture;

    protected override void Awake()
    {
        if (instantiated && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }
}
