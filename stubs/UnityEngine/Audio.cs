// Stand-in for the Unity engine (UnityEngine.AudioSource, AudioClip): not Unity's code; written for this project so it runs without Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Sample data is not kept: only the length matters here.
	public class AudioClip : Object
	{
		private int _samples, _frequency;

		private AudioClip() { }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c._samples = lengthSamples;
			c._frequency = frequency;
			return c;
		}

		public float length { get { return _frequency > 0 ? (float)_samples / _frequency : 0f; } }
	}

	// Keeps time as a real source would; no sound is made. A missing or empty clip plays as a 1 s placeholder.
	public class AudioSource : Behaviour
	{
		private static readonly List<AudioSource> _live = new List<AudioSource>();

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;

		private float _time;
		private bool _playing, _paused;

		public AudioSource() { _live.Add(this); }

		private float clipLength { get { return clip != null && clip.length > 0f ? clip.length : 1f; } }

		public float time { get { return _time; } set { _time = Math.Clamp(value, 0f, clipLength); } }
		public bool isPlaying { get { return _playing && !_paused; } }

		// Plays from the current time (0 after Stop or the clip's end).
		public void Play() { _playing = true; _paused = false; }
		public void Pause() { if (_playing) _paused = true; }
		public void Stop() { _playing = _paused = false; _time = 0f; }

		// As in Unity, a source with playOnAwake starts when it becomes active and stops when it goes inactive.
		internal override void onActivated() { if (playOnAwake && clip != null && enabled) Play(); }
		internal override void onDeactivated() { Stop(); }
		internal override void enabledChanged()
		{
			if (!enabled) Stop();
			else if (gameObject.activeInHierarchy) onActivated();
		}

		// Called once a frame by the player loop with the unscaled frame time.
		public static void advanceAll(float dt)
		{
			_live.RemoveAll(s => s == null);
			foreach (AudioSource s in _live.ToArray())
			{
				if (!s.isPlaying || !s.enabled || !s.gameObject.activeInHierarchy) continue;
				float len = s.clipLength;
				s._time += dt * s.pitch;
				if (s._time >= 0f && s._time < len) continue;
				if (s.loop) s._time = ((s._time % len) + len) % len;
				else s.Stop();
			}
		}

		internal override Component cloneComponent()
		{
			Component c = base.cloneComponent();
			_live.Add((AudioSource)c);
			return c;
		}
	}
}
