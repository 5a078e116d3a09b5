// Stand-in for the Unity engine (UnityEngine.Screen, SleepTimeout): not Unity's code; written for this project so it runs without Unity.
namespace UnityEngine
{
	// 960 x 560 pixels (the stage size) unless the host calls Screen.setSize(width, height).
	public static class Screen
	{
		public static int width { get; private set; } = 960;
		public static int height { get; private set; } = 560;
		public static float dpi { get { return 160f; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;

		public static void setSize(int w, int h) { width = w; height = h; }

		internal static void reset()
		{
			setSize(960, 560);
			sleepTimeout = SleepTimeout.SystemSetting;
			autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
		}
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
