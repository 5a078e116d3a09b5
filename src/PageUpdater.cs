/*
 * Keeps a local copy of a named page in persistent storage. UpdatePage stores the element to
 * notify, then seeds the copy from streaming assets if no copy exists yet. Either way it goes on
 * to RefreshPage, which may overwrite the copy with a download from remoteURL. The outcome goes to
 * parents through SendMessageUpwards and, once, to the stored element.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Usage. On true response call OnPageUpdated() to parent with "true" parameter message
/// </summary>
public class PageUpdater : MonoBehaviour
{
	public string pageName;
	public string remoteURL;
	private WebElement webElement;
	
	private string localPath;
	public string LocalPath{ get{ 
			if(string.IsNullOrEmpty(localPath))
			localPath = Application.persistentDataPath + "/" + pageName;
			return localPath; }}
	
	/// <summary>
	/// Only names containing _EN are fetched (when a remoteURL is set), with that suffix stripped;
	/// other pages are reported as updated without a download.
	/// </summary>
	private IEnumerator RefreshPage()
	{
		string remotePageName = string.Empty;
		
		if(pageName.Contains("_EN") && !string.IsNullOrEmpty(remoteURL)) 
		{
			remotePageName = pageName.Replace("_EN", string.Empty); 
		}
		else
		{
			PageUpdated(true);
			yield break;
		}
		
		// The request URL is remoteURL, a slash, then the stripped name.
		WWW request = new WWW(remoteURL + "/" + remotePageName);
		
		yield return request;
		
		if (!string.IsNullOrEmpty(request.error))
		{
			Debug.Log("Error loading URL: " + request.error);
			PageUpdated(false);
		}
		else if (!string.IsNullOrEmpty(request.text))
		{
			try{
				System.IO.File.WriteAllBytes(LocalPath, request.bytes);
				PageUpdated(true);
			}
			catch(System.Exception e)
			{
				Debug.Log(e.ToString());
				PageUpdated(false);
			}
		}
		else
		{
			PageUpdated(false);
		}
	}

	private void CopyDefaultPage()
	{
		if(System.IO.File.Exists(LocalPath) == false)
		{
			string dataPath = Application.streamingAssetsPath + "/" + pageName;
			// Paths with no scheme get the file prefix so that WWW can read them. Paths that
			// already carry a scheme are used unchanged.
			if(!dataPath.Contains("://"))
				dataPath = "file://" + dataPath;
			StartCoroutine("GetFile", dataPath);
		}
		else
		{
			StartCoroutine("RefreshPage");
		}
	}

	private IEnumerator GetFile(string path)
	{
		WWW www = new WWW(path);
		yield return www;
		
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("File " + path + " could not be retreieved!");
		}
		else
		{
			try
			{
				Debug.Log("File " + path + " retrieved.");
				System.IO.File.WriteAllBytes(LocalPath, www.bytes);
				
				if(System.IO.File.Exists(LocalPath)){
					Debug.Log("File written to " + LocalPath);
				}else{
					Debug.Log("File could not be written to " + LocalPath + "!");
				}
			}
			catch (System.Exception e)
			{
				Debug.Log(e.ToString());
			}
		}
		// The refresh runs even when the copy failed, so PageUpdated is still reached and callers
		// are always notified.
		StartCoroutine("RefreshPage");
	}

	public void PageUpdated(bool success){
		SendMessageUpwards("OnPageUpdated", success, SendMessageOptions.DontRequireReceiver);
		
		if(webElement != null)
		{
			webElement.OnPageUpdated(success);
			// The element is cleared after its callback, so a second PageUpdated call reaches only
			// the SendMessageUpwards receivers.
			webElement = null;
		}
	}

	public void UpdatePage(WebElement webElement)
	{
		this.webElement = webElement;
		CopyDefaultPage();
	}
}
