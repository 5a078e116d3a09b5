// Stand-in for the Upsight plug-in (ads and content requests): not Upsight's code; written for this project.
// Each request is logged; nothing is shown.
using UnityEngine;

public static class Upsight
{
	public static void requestAppOpen()
	{
		Debug.Log("[upsight] app open");
	}

	public static void sendContentRequest(string placementID, bool showsOverlayImmediately = false, bool shouldAnimate = true)
	{
		Debug.Log("[upsight] content request " + placementID);
	}
}
