// Stand-in for the Unity engine (UnityEngine.Time): not Unity's code; written for this project so it runs without Unity.
namespace UnityEngine
{
	// Frames last a fixed 1/60 s (EnginePlayer.runFrame) so that runs repeat exactly.
	public static class Time
	{
		internal const float FRAME = 1f / 60f;
		internal static double _time;
		private static float _timeScale = 1f, _deltaTime = FRAME;

		public static float timeScale { get { return _timeScale; } set { _timeScale = value < 0f ? 0f : value; } }
		public static float deltaTime { get { return _deltaTime; } }
		public static float unscaledDeltaTime { get { return FRAME; } }

		internal static void beginFrame() { _deltaTime = FRAME * _timeScale; }
		internal static void endFrame() { _time += _deltaTime; }
	}
}
