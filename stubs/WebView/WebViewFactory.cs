// Stand-in for the in-app web view plug-in (WebViewFactory): not the vendor's code; written for this project so it runs without Unity.
using UnityEngine;

public class WebViewFactory : MonoBehaviour
{
	// The view lives on its own child GameObject, so destroying the view leaves this one alone.
	public WebViewObject CreateWebViewObject()
	{
		GameObject go = new GameObject("WebViewObject");
		go.transform.SetParent(transform, false);
		return go.AddComponent<WebViewObject>();
	}
}
