// Stand-in for the Unity engine (UnityEngine.Screen, SleepTimeout): not Unity's code; written for this project so it runs without Unity.
namespace UnityEngine
{
	// 960 x 560 pixels (the stage size).
	public static class Screen
	{
		public static int width { get { return 960; } }
		public static int height { get { return 560; } }
		public static float dpi { get { return 160f; } }
		public static int sleepTimeout { get; set; }
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
	}
}
