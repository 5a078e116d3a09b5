// Stand-in for the Unity engine (UnityEngine.Random): not Unity's code; written for this project so it runs without Unity.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static readonly System.Random _random = new System.Random();

		// both ends included
		public static float Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }
		// max excluded; an empty range answers min
		public static int Range(int min, int max) { return min < max ? _random.Next(min, max) : min; }
	}
}
