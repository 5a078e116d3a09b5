/*
 * Makes sure the Android expansion file is present before the game goes on, and reports back
 * through a single stored callback. Off Android, or when the main file already exists, the
 * callback runs at once. Otherwise a download is started, and a coroutine polls for the file and
 * then loads it before calling back.
 */
using System.Collections;
using UnityEngine;

public class WMOBBDownloader : MonoBehaviour
{
    private static WMOBBDownloader _instance;
    private string _expPath;
    private bool _downloadStarted;
    private WMUtils.EmptyDelegate _onOBBComplete;

    public WMOBBDownloader()
    {
    }

    public static WMOBBDownloader instance
    {
        get
        {
            // Created on first access, on a new GameObject named after the class.
            if(_instance == null)
            {
                _instance = new GameObject("WMOBBDownloader").AddComponent<WMOBBDownloader>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The callback is stored for the coroutine to use later, and each call replaces it.
    /// </summary>
    public void checkForOBB(WMUtils.EmptyDelegate pDelegate)
    {
        this._onOBBComplete = pDelegate;
        UnityEngine.Debug.Log("[WMOBBDownloader](checkForOBB)");
        if(!GooglePlayDownloader.RunningOnAndroid())
        {
            UnityEngine.Debug.Log("[WMOBBDownloader](checkForOBB) Use GooglePlayDownloader only on Android device.");
            this._onOBBComplete();
        }
        else
        {
            this._expPath = GooglePlayDownloader.GetExpansionFilePath();
            // When external storage is not available, the callback is never invoked, so the caller
            // does not continue.
            if(this._expPath == null)
            {
                UnityEngine.Debug.Log("[WMOBBDownloader](checkForOBB) External storage is not available!");
            }
            else
            {
                UnityEngine.Debug.Log("[WMOBBDownloader](checkForOBB) External storage: " + this._expPath);
                string mainPath = GooglePlayDownloader.GetMainOBBPath(this._expPath);
                string patchPath = GooglePlayDownloader.GetPatchOBBPath(this._expPath);
                UnityEngine.Debug.Log("[WMOBBDownloader](checkForOBB) Main = ..." + ((mainPath == null) ? " NOT AVAILABLE" : mainPath.Substring(this._expPath.Length)));
                UnityEngine.Debug.Log("[WMOBBDownloader](checkForOBB) Patch = ..." + ((patchPath == null) ? " NOT AVAILABLE" : patchPath.Substring(this._expPath.Length)));
                // Only the main file's presence is checked. A missing patch file does not trigger
                // a fetch.
                if(mainPath == null)
                {
                    UnityEngine.Debug.Log("[WMOBBDownloader](checkForOBB) Fetching obbs!");
                    GooglePlayDownloader.FetchOBB();
                    base.StartCoroutine(this._checkOBBDownloadStatus());
                }
                else
                {
                    this._onOBBComplete();
                }
            }
        }
    }

    private IEnumerator _checkOBBDownloadStatus()
    {
        string mainPath;
        // Polls every 0.5 seconds with no limit until the main file path appears.
        do
        {
            yield return new WaitForSeconds(0.5f);
            mainPath = GooglePlayDownloader.GetMainOBBPath(this._expPath);
        }
        while(mainPath == null);

        // The load and the callback run once per instance, even if the coroutine is started again.
        if(!this._downloadStarted)
        {
            this._downloadStarted = true;
            string uri = "file://" + mainPath;
            WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
            yield return www;
            // On a load error only a log entry is written, and the callback is not invoked.
            if(www.error != null)
            {
                UnityEngine.Debug.Log("[WMOBBDownloader](_checkOBBDownloadStatus) www error | " + www.error);
            }
            else
            {
                this._onOBBComplete();
            }
        }
    }
}
