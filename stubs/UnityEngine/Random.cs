// Stand-in for the Unity engine (UnityEngine.Random): not Unity's code; written for this project so it runs without Unity.
using System;

namespace UnityEngine
{
	public static class Random
	{
		// A fixed seed, so that a run given the same commands repeats (frames are fixed too).
		private static readonly System.Random _random = new System.Random(1);

		// both ends included
		public static float Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }
		// max excluded; an empty range answers min
		public static int Range(int min, int max) { return min < max ? _random.Next(min, max) : min; }
	}
}
