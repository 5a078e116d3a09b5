using System;
using System.Collections.Generic;
using UnityEngine;

/*
 *\brief Main Tweener object to handle all tweening
 */
public class WMTweener
	{
		//table for all elements being tweened
		private List<WMTweenTracker> _targets;
		//storage object for delay timers
		private WMData _nullTarget;
		//dynamic id increment for timer threads
		private int _nullInc;
		
		public static class TWEEN_METHOD { public const string def = "def"; }	// thread names
		//creates an empty Tweener object and storage record for targets
		public WMTweener()
		{
			_targets = new List<WMTweenTracker>();
			_nullTarget = new WMData();
			_nullInc = 0;
		}
		
		/// <summary>
		/// Builds a destination map from alternating name/value pairs, e.g. ("x", 5, "y", 2), or from
		/// an anonymous object's properties, e.g. (new { x = 5f, y = 2f }), read as
		/// WMUtils.paramsToStringObjectDictionary reads them: a trailing odd argument is ignored, and
		/// a repeated name keeps the last value.
		/// </summary>
		public static Dictionary<string, float> tweenDict(params object[] pArgs)
		{
			Dictionary<string, float> dict;
			dict = new Dictionary<string, float>();
			foreach(KeyValuePair<string, object> entry in WMUtils.paramsToStringObjectDictionary(pArgs))
			{
				dict.Add(entry.Key, System.Convert.ToSingle(entry.Value));
			}
			return dict;
		}
		
		//releases contents of _targets
		public void dispose()
		{
			foreach(WMTweenTracker target in _targets)
			{
				target.dispose();
			}
			_targets = null;
		}
		
		//updates tracked targets 
		public void update(float dt)
		{
			// Iterates backward so RemoveAt does not skip the next tracker.
			int i = _targets.Count;
			while(i-->0)
			{
				_targets[i].update(dt);
				if (i >= _targets.Count) break; // a completion handler stopped all tweens
				if (_targets[i].isComplete) 
				{
					_targets[i].dispose();
					_targets.RemoveAt(i);
				}
			}
		}

		public bool hasTween(WMData pTarget)
		{
			foreach(WMTweenTracker target in _targets)
			{
				if (target.target == pTarget) return true;
			}
			return false;
		}
		
		//creates a tween on a target element
		public WMTweenDef tween(WMData pTarget, float pDur, Dictionary<string, float> pDest, bool pOverWrite = true, string pEase = "", float pDelay = 0f, string pThread = "def")
		{
			WMTweenDef tween = new WMTweenDef(pTarget, pDur, pDest, pEase, pDelay);
			foreach(WMTweenTracker target in _targets)
			{
				if (target.target == pTarget)
				{
					if (pOverWrite) target.clearTweens(pThread);
					target.addTween(tween, pThread);
					return tween;
				}
			}
			
			WMTweenTracker tracker = new WMTweenTracker(pTarget);
			_targets.Add(tracker);
			tracker.addTween(tween, pThread);
			
			tracker = null;
			return tween;
		}

		//creates a delay timer
		public WMTweenDef timer(float pDuration, float pDelay = 0f)
		{
			// Each timer gets a unique thread name so timers run in parallel rather than queueing
			// behind each other.
			return tween(_nullTarget, pDuration, tweenDict(), false, string.Empty, pDelay, "tim" + _nullInc++);
		}
		

		//halts a tween on a specific target
		public void stop(WMData pTarget, string pThread = "def")
		{
			// Guards against calls after dispose, which sets _targets to null.
			if (_targets != null)
			{
				int i = _targets.Count;
				while(i-->0)
				{
				    if (_targets[i].target == pTarget)
					{
						_targets[i].clearTweens(pThread);
						return;
					}
				}
			}
		}

		//completely halts all tweens
		public void stopAllTweens()
		{
			if (_targets != null)
			{
				while(_targets.Count > 0)
				{
					_targets[_targets.Count - 1].dispose();
					_targets.RemoveAt(_targets.Count - 1);
				}
			}
		}
	}
