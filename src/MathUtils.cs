/*
 * Holds one shared math constant, a full circle in radians.
 */
using UnityEngine;

public class MathUtils
{
	/// <summary>
	/// Mathf.PI times 2, about 6.2832, folded at compile time.
	/// </summary>
	public const float TWO_PI = Mathf.PI * 2f;
}
