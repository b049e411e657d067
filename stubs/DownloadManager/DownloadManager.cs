// Stand-in for the asset-bundle DownloadManager plugin (global namespace). There is no download
// server here: the game uses it only when PlayerSaveData.IsDownload is set, which the host never
// sets, so nothing is ever downloaded (GetWWW stays null, progress stays 0).
using UnityEngine;

public class DownloadManager
{
    private static DownloadManager instance;

    public static DownloadManager Instance
    {
        get { return instance ?? (instance = new DownloadManager()); }
    }

    public static bool IsInitFinished
    {
        get { return true; }
    }

    public void StartDownload(string url)
    {
    }

    public WWW GetWWW(string url)
    {
        return null;
    }

    public float ProgressOfBundles(string[] bundles)
    {
        return 0f;
    }
}
