// Stand-in for the Google Play expansion-file (OBB) downloader plugin. This machine is not Android:
// the paths are looked up in a folder under Application.persistentDataPath, and a fetch only logs.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    public static string GetExpansionFilePath()
    {
        return Path.Combine(Application.persistentDataPath, "obb");
    }

    public static string GetMainOBBPath(string expansionPath)
    {
        return Find(expansionPath, "main.obb");
    }

    public static string GetPatchOBBPath(string expansionPath)
    {
        return Find(expansionPath, "patch.obb");
    }

    public static void FetchOBB()
    {
        Debug.Log("[GooglePlayDownloader] fetch of the expansion files asked for; there is no store here");
    }

    static string Find(string folder, string file)
    {
        string path = folder == null ? null : Path.Combine(folder, file);
        return path != null && File.Exists(path) ? path : null;
    }
}
