/*
 * Single tween that moves named floats of a WMData from their values at start to those in a
 * destination map, over a duration and after an optional delay. A WMTweenTracker calls update each
 * frame. The first update past the delay captures the origins, later updates write eased values,
 * and the last one writes the exact destinations, runs the completion handler and flags the tween
 * complete. delay, ease and onComplete return the same instance so they can be chained.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

	public class WMTweenDef
	{
		
		/// <summary>
		/// Scratch list shared by every instance, used only inside _clearOrigin.
		/// </summary>
		private static List<string> _originRemoval;
		private Dictionary<string, float> _origin;
		private WMData _target;
		private Dictionary<string, float> _dest;
		private WMTween.EaseDelegate _easeFunction;
		private TweenCompleteDelegate _completionHandler;
		private object[] _completionArgs;
		private bool _started;

		private float _duration;
		private float _delay;
		private bool _isComplete;
		private float _progress;
		private float _diff;
		private float _ratio;
		
		public WMTweenDef(WMData pTarget, float pDur, Dictionary<string, float> pDest, string pEase, float pDelay)
		{
			if (_originRemoval == null)
			{
				_originRemoval = new List<string>();
			}
			
			_target = pTarget;
			_duration = pDur;
			_delay = pDelay;
			_dest = pDest;
			_easeFunction = PennerManager.getEaseMethod((pEase == string.Empty) ? "linear" : pEase);
			
			_isComplete = false;
			_completionHandler = null;
			_completionArgs = null;
			_progress = 0f;
			_started = false;
			
			_origin = new Dictionary<string, float>();
			
		}
		
		public void dispose()
		{
			
			_origin = null;
			_target = null;
			_dest = null;
			_easeFunction = null;
			_completionHandler = null;
			_completionArgs = null;
		}
		
		/// <summary>
		/// Origins are read here, not in the constructor, so a queued or delayed tween starts from
		/// whatever earlier tweens left behind.
		/// </summary>
		private void _start()
		{
			_isComplete = false;
			_started = true;
			_clearOrigin();
			foreach(string key in _dest.Keys)
			{
				_origin.Add(key, _target.getFloat(key));
			}
		}
		
		private void _clearOrigin()
		{
			foreach(string key in _origin.Keys)
			{
				_originRemoval.Add(key);
			}
			while(_originRemoval.Count > 0)
			{
				_origin.Remove(_originRemoval[_originRemoval.Count - 1]);
				_originRemoval.RemoveAt(_originRemoval.Count -1);
			}
		}
		
		//called by an update from the Tweener
		public void update(float dt)
		{
			// The frame that ends the delay still adds its whole dt to progress: with delay 0.1
			// and dt 0.25, progress advances by 0.25.
			if (_delay > 0f)
			{
				_delay -= dt;
				if (_delay > 0f) return;
			}
			
			if (_target == null)
			{
				_isComplete = true;
				return;
			}
			
			if (!_started)
			{
				_start();
			}
			
			_progress += dt;
			if (_progress > _duration)
			{
				_progress = _duration;
			}
			
			// Progress over duration, floored to three decimals, so 0.4567 gives 0.456.
			_ratio = Mathf.Floor(_progress / _duration * 1000.0f) / 1000.0f;
			
			if (_progress >= _duration)
			{
				foreach(string value in _dest.Keys)
				{
					_target.setFloat(value, _dest[value]);
				}
				
				if (_completionHandler != null)
				{
					_completionHandler(_completionArgs);
				}
				
				_isComplete = true;
			}
			else
			{
				foreach(string value in _dest.Keys)
				{
					_diff = _dest[value] - _origin[value];
					_target.setFloat(value, _easeFunction(_origin[value], _diff, _progress, _duration));
				}
			}
		
		}
		
		public bool isComplete{
			get{
				return _isComplete;
			}
			set{
				_isComplete = value;
			}
		}
		
		public float ratio{
			get{
				return _ratio;
			}
		}


		public delegate void TweenCompleteDelegate(params object[] args);


		public WMTweenDef delay(float pDelay)
		{
			_delay = pDelay;
			return this;
		}
		
		public WMTweenDef ease(string pEase)
		{
			_easeFunction = PennerManager.getEaseMethod(pEase);
			return this;
		}
		
		public WMTweenDef onComplete(TweenCompleteDelegate pFunction, params object[] pArgs)
		{
			_completionHandler = pFunction;
			_completionArgs = pArgs;
			return this;
		}
	}
