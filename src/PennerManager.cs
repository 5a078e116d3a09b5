/*
 * Turns an ease name into one of the static functions below. Each takes a start value b, a change
 * c, the elapsed time t and the duration d, and returns the value at time t. Every function gives
 * b at t = 0 and b + c at t = d. Most of them first divide t by d, or by d/2 for the InOut forms,
 * so that the rest of the function works on a 0 to 1 scale.
 */
using System;
using UnityEngine;

/// <summary>
/// Robert Penner's easing equations by the names tweens use: "linear", and "quad", "ease" (sine),
/// "bounce", "bump" (back, overshooting), each as In, Out or, without a suffix, InOut; "blastIn" and
/// "blastOut" (expo); "elasticOut". An unknown name eases linearly.
/// </summary>
public class PennerManager
{
	/// <summary>
	/// This overshoot makes backIn dip about 10% of c below b before it rises.
	/// </summary>
	private const float _BACK = 1.70158f;

	public static WMTween.EaseDelegate getEaseMethod(string pName)
	{
		// A null or unknown name reaches the default case and gets linear.
		switch (pName)
		{
			case "quadIn": return quadIn;
			case "quadOut": return quadOut;
			case "quad": return quadInOut;
			case "easeIn": return sineIn;
			case "easeOut": return sineOut;
			case "ease": return sineInOut;
			case "bounceIn": return bounceIn;
			case "bounceOut": return bounceOut;
			case "bounce": return bounceInOut;
			case "bumpIn": return backIn;
			case "bumpOut": return backOut;
			case "bump": return backInOut;
			case "blastIn": return expoIn;
			case "blastOut": return expoOut;
			case "elasticOut": return elasticOut;
			default: return linear;
		}
	}

	/// <summary>
	/// For example, with b = 0, c = 100, t = 0.5 and d = 2, linear returns 25.
	/// </summary>
	private static float linear(float b, float c, float t, float d) { return c * t / d + b; }

	private static float quadIn(float b, float c, float t, float d) { t /= d; return c * t * t + b; }
	private static float quadOut(float b, float c, float t, float d) { t /= d; return -c * t * (t - 2f) + b; }
	private static float quadInOut(float b, float c, float t, float d)
	{
		// Here t counts half durations, so both halves meet at t = 1, which gives b + c/2.
		t /= d * 0.5f;
		if (t < 1f) return c * 0.5f * t * t + b;
		t -= 1f;
		return -c * 0.5f * (t * (t - 2f) - 1f) + b;
	}

	private static float sineIn(float b, float c, float t, float d) { return -c * Mathf.Cos(t / d * (Mathf.PI * 0.5f)) + c + b; }
	private static float sineOut(float b, float c, float t, float d) { return c * Mathf.Sin(t / d * (Mathf.PI * 0.5f)) + b; }
	private static float sineInOut(float b, float c, float t, float d) { return -c * 0.5f * (Mathf.Cos(Mathf.PI * t / d) - 1f) + b; }

	private static float bounceOut(float b, float c, float t, float d)
	{
		t /= d;
		// Four parabolas of width 2.75 share the curve. Each one touches b + c at its ends, and
		// their lowest points are 0.75, 0.9375 and 0.984375 of c, so each bounce is shallower than
		// the one before.
		if (t < 1f / 2.75f) return c * (7.5625f * t * t) + b;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return c * (7.5625f * t * t + 0.75f) + b; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return c * (7.5625f * t * t + 0.9375f) + b; }
		t -= 2.625f / 2.75f;
		return c * (7.5625f * t * t + 0.984375f) + b;
	}
	/// <summary>
	/// Runs bounceOut backwards from d and subtracts the result from c.
	/// </summary>
	private static float bounceIn(float b, float c, float t, float d) { return c - bounceOut(0f, c, d - t, d) + b; }
	private static float bounceInOut(float b, float c, float t, float d)
	{
		// Each half plays its ease at double speed over half of c.
		if (t < d * 0.5f) return bounceIn(0f, c, t * 2f, d) * 0.5f + b;
		return bounceOut(0f, c, t * 2f - d, d) * 0.5f + c * 0.5f + b;
	}

	private static float backIn(float b, float c, float t, float d) { t /= d; return c * t * t * ((_BACK + 1f) * t - _BACK) + b; }
	private static float backOut(float b, float c, float t, float d) { t = t / d - 1f; return c * (t * t * ((_BACK + 1f) * t + _BACK) + 1f) + b; }
	private static float backInOut(float b, float c, float t, float d)
	{
		// A larger overshoot is used for each half.
		float s = _BACK * 1.525f;
		t /= d * 0.5f;
		if (t < 1f) return c * 0.5f * (t * t * ((s + 1f) * t - s)) + b;
		t -= 2f;
		return c * 0.5f * (t * t * ((s + 1f) * t + s) + 2f) + b;
	}

	/// <summary>
	/// Since 2^(10(t/d-1)) is only about 0.001 at t = 0, expoIn returns b exactly there, and
	/// expoOut returns b + c exactly at t = d.
	/// </summary>
	private static float expoIn(float b, float c, float t, float d) { return (t == 0f) ? b : c * (float)Math.Pow(2f, 10f * (t / d - 1f)) + b; }
	private static float expoOut(float b, float c, float t, float d) { return (t == d) ? b + c : c * (-(float)Math.Pow(2f, -10f * t / d) + 1f) + b; }
	private static float elasticOut(float b, float c, float t, float d)
	{
		if (t == 0f) return b;
		t /= d;
		if (t == 1f) return b + c;
		// The period is 0.3 of d, and the quarter-period shift s makes the wave start at its peak.
		// Dividing t by d earlier and multiplying back by d here restores the real time for the
		// sine, while 2^(-10t) damps it.
		float p = d * 0.3f, s = p / 4f;
		return c * (float)Math.Pow(2f, -10f * t) * Mathf.Sin((t * d - s) * (2f * Mathf.PI) / p) + c + b;
	}
}
