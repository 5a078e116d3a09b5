/*
 * Forwards AnimationComplete calls to the listener delegate when one is assigned.
 */
using UnityEngine;

public class AnimationListener : MonoBehaviour {
	public delegate void AnimationEventListener();

	public AnimationEventListener listener;
	
	public void AnimationComplete() {
		if (listener != null) listener();
	}
}
