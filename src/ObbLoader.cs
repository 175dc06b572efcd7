/*
 * Waits for permission where needed, then looks for the main OBB expansion file. If it is present,
 * it loads scene 1. If not, it asks the store to fetch it and loads the scene once it appears.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class ObbLoader : MonoBehaviour
{
    private AndroidAskPermissionBehaviour androidAskPermissionBehaviour;

    void Awake()
    {
        // The permission behaviour is found here and used in Start in the editor and on Android,
        // so one must exist in the scene.
        androidAskPermissionBehaviour = FindObjectOfType<AndroidAskPermissionBehaviour>();
    }

    void Start()
    {
        if (Application.isEditor || Application.platform == RuntimePlatform.Android)
        {
            if (androidAskPermissionBehaviour.HasPermission())
            {
                TryLoadGame();
            }
            else
            {
                // TryLoadGame runs later, when the permission success event fires.
                androidAskPermissionBehaviour.OnPermissionSuccess += TryLoadGame;
            }
        }
        else
        {
            TryLoadGame();
        }
    }

    void TryLoadGame()
    {
        string filePath = GooglePlayDownloader.GetExpansionFilePath();
        string mainPath = GooglePlayDownloader.GetMainOBBPath(filePath);

        // A null main path means the expansion file is not on the device yet.
        if (mainPath == null)
        {
            Log("Obb not found, fetching from store");
            GooglePlayDownloader.FetchOBB();
            StartCoroutine(WaitForObbLoader());
        }
        else
        {
            Log("Obb is ok, loading next level");
            SceneManager.LoadScene(1);
        }
    }

    private IEnumerator WaitForObbLoader()
    {
        string path = null;
        // Checks again every half second, with no limit, until the file path exists.
        while (path == null)
        {
            yield return new WaitForSeconds(0.5f);
            path = GooglePlayDownloader.GetMainOBBPath(GooglePlayDownloader.GetExpansionFilePath());
        }
        path = "file://" + path;
        WWW www = WWW.LoadFromCacheOrDownload(path, 0);
        
        yield return www;
        www.Dispose();
        SceneManager.LoadScene(1);
    }

    static void Log(string message)
    {
        Debug.Log(message);
    }
}
