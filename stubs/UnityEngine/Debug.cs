// Stand-in for the Unity engine (UnityEngine.Debug): not Unity's code; written for this project so it runs without Unity.
using System;

namespace UnityEngine
{
	// Log writes a line to standard output; LogError and LogException to standard error.
	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(text(message)); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + text(message)); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

		private static string text(object message) { return message == null ? "Null" : message.ToString(); }
	}
}
