/*
 * Holds all tweens for one WMData, grouped into named threads. Each thread is a queue in which
 * only the head runs, so tweens on one thread play in sequence while separate threads run side by
 * side. Once no thread is left the tracker flags itself complete, and WMTweener then disposes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

	internal class WMTweenTracker
	{
		private WMData _target;
		private Dictionary<string, List<WMTweenDef>> _tweens;
		private int _threadCount;
		private bool _isComplete;
		
		public WMTweenTracker(WMData pTarget)
		{
			_target = pTarget;
			_tweens = new Dictionary<string, List<WMTweenDef>>();
			_threadCount = 0;
			_isComplete = false;
		}
		
		private static List<string> _tweenRemoval = new List<string>();
		private static List<string> _tweenUpdate = new List<string>();
		public void dispose()
		{
			clearAllTweens();
			_target = null;
			_tweens = null;
		}
		
		
		
		public void update(float dt)
		{
			foreach(string thread in _tweens.Keys)
			{
				_tweenUpdate.Add(thread);
			}
			
			// Works from a copy of the thread names because completion handlers can add or clear
			// threads. The guard is needed because a handler that disposes this tracker runs
			// clearAllTweens, which drains this same shared list.
			while (_tweenUpdate.Count > 0)
			{
				_updateThread(dt, _tweenUpdate[0]);
				if (_tweenUpdate.Count > 0) _tweenUpdate.RemoveAt(0);
			}
			_runRemoval();
			
			if (_threadCount < 1)
			{
				_isComplete = true;
				_dispatchAllTweensComplete(_target);
			}
		}
		
		private void _updateThread(float dt, string pThread)
		{
			if (_tweens[pThread].Count < 1)
			{
				_tweenRemoval.Add(pThread);
				return;
			}
			
			_tweens[pThread][0].update(dt);
			if (_tweens != null && _tweens[pThread][0].isComplete) // a completion handler may have disposed this tracker
			{
				_tweens[pThread][0].dispose();
				_tweens[pThread].RemoveAt(0);
				// The next tween gets the same dt again, so a tween queued behind a 0 s one
				// advances by the full dt in this same frame.
				_updateThread(dt, pThread); // need to squeeze out any 0 second tweens in this thread list
			}
		}
		
		private void _dispatchAllTweensComplete(WMData pTarget)
		{
		}
		
		public WMData target{
			get{
				return _target;
			}
		}
		
		public bool isComplete
		{
			get{
				return _isComplete;
			}
			set{
				_isComplete = value;
			}
		}
		
		private void clearAllTweens()
		{
			foreach(string thread in _tweens.Keys)
			{
				_tweenUpdate.Add(thread);
			}
			
			while(_tweenUpdate.Count > 0)
			{
				clearTweens(_tweenUpdate[0]);
				_tweenUpdate.RemoveAt(0);
			}
		}
		
		public void clearTweens(string pThread)
		{
			if (!_tweens.ContainsKey(pThread))
			{
				return;
			}
			
			while(_tweens[pThread].Count > 0)
			{
				_tweens[pThread][0].dispose();
				_tweens[pThread].RemoveAt(0);
			}
			// Drops the thread at once and lowers the thread count. An unknown thread name is a
			// no-op.
			_tweenRemoval.Add(pThread);
			_runRemoval();
		}
		
		private void _runRemoval()
		{
			while(_tweenRemoval.Count > 0)
			{
				_tweens.Remove(_tweenRemoval[0]);
				_tweenRemoval.RemoveAt(0);
				_threadCount--;
			}
		}
		
		public void addTween(WMTweenDef pDef, string pThread)
		{
			// Only a new thread name raises the count that update checks. On an existing thread
			// the tween queues behind the others.
			if (!_tweens.ContainsKey(pThread))
			{
				_threadCount++;
				_tweens[pThread] = new List<WMTweenDef>();
			}
			_tweens[pThread].Add(pDef);
		}
		
	}
