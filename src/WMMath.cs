/*
 * Static distance helpers for WMPoint and Vector3 that use only x and y, so z never affects the
 * result; the squared forms skip the square root when comparing against a squared radius.
 */
using UnityEngine;
public class WMMath {

	public WMMath() {}
	
	public static float distBetweenPoints(WMPoint p0, WMPoint p1) {
		return Mathf.Abs(Mathf.Sqrt((p0.x - p1.x) * (p0.x - p1.x) + (p0.y - p1.y) * (p0.y - p1.y)));
	}
	
	public static float distBetweenPointsSquared(WMPoint p0, WMPoint p1) {
		return Mathf.Abs((p0.x - p1.x) * (p0.x - p1.x) + (p0.y - p1.y) * (p0.y - p1.y));
	}
	
	public static float distBetweenVecPoints(Vector3 p0, Vector3 p1) {
		return Mathf.Abs(Mathf.Sqrt((p0.x - p1.x) * (p0.x - p1.x) + (p0.y - p1.y) * (p0.y - p1.y)));
	}
	
	public static float distBetweenVecPointsSquared(Vector3 p0, Vector3 p1) {
		return Mathf.Abs((p0.x - p1.x) * (p0.x - p1.x) + (p0.y - p1.y) * (p0.y - p1.y));
	}
}
