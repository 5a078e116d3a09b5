// Stand-in for the Unity engine (UnityEngine.SendMessageOptions, UnityException): not Unity's code; written for this project so it runs without Unity.
using System;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}
}
