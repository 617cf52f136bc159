using UnityEngine;

public static class ScreenUtil
{
    /// <summary>
    /// The screen size in pixels.
    /// </summary>
    public static Vector2 GetSize()
    {
        return new Vector2(Screen.width, Screen.height);
    }
}
