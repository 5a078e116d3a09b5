using UnityEngine;

/// <summary>
/// Lives in the scene beside Main and gives it the frame time. The time is unscaled, so the UI
/// keeps running while a pause holds Time.timeScale at 0; gameplay scales it itself.
/// </summary>
public class TimeKeeper : MonoBehaviour
{
	public float deltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}
}
