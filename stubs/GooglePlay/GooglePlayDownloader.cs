// Stand-in for the Google Play OBB Downloader plug-in (Android expansion files): not Google's code; written for this project.
// This program never runs on Android, so there is no expansion storage and nothing to fetch.
public static class GooglePlayDownloader
{
	public static bool RunningOnAndroid() { return false; }

	public static string GetExpansionFilePath() { return null; }

	public static string GetMainOBBPath(string expansionFilePath) { return null; }

	public static string GetPatchOBBPath(string expansionFilePath) { return null; }

	public static void FetchOBB() { }
}
