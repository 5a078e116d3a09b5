// Stand-in for the Unity engine (UnityEngine.Animator, AnimatorStateInfo): not Unity's code; written for this project so it runs without Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal float _normalizedTime, _length;

		// Whole passes plus the fraction of the current one; grows past 1 while the state loops.
		public float normalizedTime { get { return _normalizedTime; } }
		public float length { get { return _length; } }
	}

	// The clips are not in the repo, so every state plays a placeholder clip of 1 s, looping. Each pass ends
	// with the animation event the project's clips carry: AnimationComplete on the GameObject's components.
	public class Animator : Behaviour
	{
		private static readonly List<Animator> _live = new List<Animator>();
		private const float ClipLength = 1f;

		private string _state;
		private double _time; // seconds into the state, unwrapped
		private bool _playing;

		public float speed = 1f;

		public Animator() { _live.Add(this); }

		// A state already playing carries on; another starts from its beginning.
		public void Play(string stateName)
		{
			if (_playing && stateName == _state) return;
			Play(stateName, -1, 0f);
		}
		public void Play(string stateName, int layer, float normalizedTime)
		{
			_state = stateName;
			_time = (float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime) * ClipLength;
			_playing = true;
		}

		// Leaves recorder playback mode; this animator never records (StartPlayback is never called), so playback is untouched.
		public void StopPlayback() { }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo i = new AnimatorStateInfo();
			i._normalizedTime = (float)(_time / ClipLength);
			i._length = speed == 0f ? ClipLength : ClipLength / Math.Abs(speed);
			return i;
		}

		// Called once a frame by the player loop with the scaled frame time.
		public static void advanceAll(float dt)
		{
			_live.RemoveAll(a => a == null);
			foreach (Animator a in _live.ToArray())
			{
				if (a == null || !a._playing || !a.enabled || !a.gameObject.activeInHierarchy) continue;
				double before = a._time / ClipLength;
				a._time += (double)dt * a.speed;
				double after = a._time / ClipLength;
				// One event per pass completed (playing backwards, per pass start crossed).
				long passes = Math.Abs((long)Math.Floor(after) - (long)Math.Floor(before));
				for (long n = 0; n < passes && a != null && a.gameObject.activeInHierarchy; n++)
					a.gameObject.SendMessage("AnimationComplete", SendMessageOptions.DontRequireReceiver);
			}
		}

		internal override Component cloneComponent()
		{
			Component c = base.cloneComponent();
			_live.Add((Animator)c);
			return c;
		}
	}
}
