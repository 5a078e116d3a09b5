// Stand-in for the Unity engine (UnityEngine.TextAnchor): not Unity's code; written for this project so it runs without Unity.
namespace UnityEngine
{
	// Unity's values in Unity's order.
	public enum TextAnchor
	{
		UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
	}
}
