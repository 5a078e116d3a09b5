// Stand-in for the in-app web view plug-in (WebViewObject, a native browser view): not the vendor's code; written for this project so it runs without Unity.
// Nothing is drawn: a local page is read, and its address and title are logged. There is no network here.
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	// Nothing is drawn, so margins and visibility change nothing.
	public void SetMargins(int pLeft, int pTop, int pRight, int pBottom) { }

	public void SetVisibility(bool pVisible) { }

	public void LoadURL(string pUrl)
	{
		string path = pUrl.StartsWith("file://") ? pUrl.Substring("file://".Length) : pUrl.Contains("://") ? null : pUrl;
		if (path == null || !File.Exists(path))
		{
			Debug.Log("[webview] " + pUrl + " can't be loaded here");
			return;
		}
		string page = File.ReadAllText(path);
		Match m = Regex.Match(page, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		Debug.Log("[webview] " + pUrl + " " + (m.Success ? m.Groups[1].Value.Trim() : page.Split('\n')[0].Trim()));
	}

	public void Destroy() { Object.Destroy(gameObject); }
}
