// Stand-in for the Google Play OBB Downloader plugin (GooglePlayDownloader): the main expansion file is there by default
// (host switch GooglePlayDownloader.MainObbInstalled, false = missing); FetchOBB "downloads" it at once.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    public static bool MainObbInstalled = true;

    public static string GetExpansionFilePath()
    {
        var dir = Path.Combine(Application.persistentDataPath, "Android", "obb");
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        if (expansionFilePath == null) return null;
        var path = Path.Combine(expansionFilePath, "main.1.obb");
        if (!MainObbInstalled) { File.Delete(path); return null; }
        if (!File.Exists(path)) File.WriteAllBytes(path, new byte[0]);
        return path;
    }

    public static void FetchOBB()
    {
        Debug.Log("GooglePlayDownloader: fetching the main OBB");
        MainObbInstalled = true;
        GetMainOBBPath(GetExpansionFilePath());
    }
}
