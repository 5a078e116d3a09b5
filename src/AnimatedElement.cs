/*
 * Extends Element with an Animator found under the root object. It plays named states on that
 * Animator and remembers the last name it was asked to play. Animation events arrive from an
 * AnimationListener and are passed first to a subclass hook, then to each registered delegate. The
 * listener callback is wired in the constructor body, which runs after the base constructor has
 * built _root and its hierarchy.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class AnimatedElement : Element
{
	public delegate void AnimationListenerDelegate();
	
	protected 	 Animator					_animator;
				 AnimationListener			_animListener;
				 /// <summary>
				 /// Delegates run in the order they were added when an event fires; a delegate
				 /// added twice stays in the list twice and runs twice.
				 /// </summary>
				 IList<AnimationListenerDelegate>	_completeDelegates;
				 String						_currentClip;
	
	public AnimatedElement( params object[] pParams ) :
		base( pParams )
	{
		_completeDelegates = new List<AnimationListenerDelegate>();
		
		// GetComponentInChildren searches the root and its descendants, so the Animator may sit on
		// a child object; animate and speed need one to be present.
		_animator = _root.GetComponentInChildren<Animator>();
		_animListener = _root.GetComponentInChildren<AnimationListener>();
		
		// Without a listener component, neither _onAnimationEvent nor the complete delegates are
		// ever called.
		if (_animListener != null) _animListener.listener = _animationEvent;
		
		_currentClip = string.Empty;
	}
	
	public Animator animator
	{
		get { return _animator; }
	}
	
	public String currentClip
	{
		get { return _currentClip; }
	}

	public float speed
	{
		get {return _animator.speed;}	
		set{_animator.speed = value;}
	}
	
	public AnimatorStateInfo currentAnimatorStateInfo 
	{
		get { return _animator.GetCurrentAnimatorStateInfo (0); }	
	}	
	
	
	public override void dispose ()
	{
		_animator = null;
		for(int i = 0; i < _completeDelegates.Count; i++){
			_completeDelegates [i] = null;
		}
		
		_completeDelegates.Clear();
		_completeDelegates = null;
		
		_animListener = null;
		_currentClip = null;
		base.dispose ();
	}
	
	public void resetCurrentClip() {
		_currentClip = string.Empty;
	}
	
	public AnimatedElement animate( string pAnimation )
	{
		// currentClip stores the requested state name as given, until the next animate or
		// resetCurrentClip call.
		_currentClip = pAnimation;
		_animator.Play( pAnimation );
		// render pushes any pending position or renderable change to the transform in the same
		// call as Play.
		render();
		
		return this;
	}
	
	/// <summary>
	/// Plays on an explicit layer; the default pNormalizedTime of 0 starts the state from its
	/// beginning.
	/// </summary>
	public AnimatedElement animate( string pAnimation, int pLayer, float pNormalizedTime = 0f)
	{
		_currentClip = pAnimation;
		_animator.Play( pAnimation, pLayer, pNormalizedTime);
		render();
		
		return this;
	}
	
	private void _animationEvent()
	{
		_onAnimationEvent();

		// _completeDelegates is null after dispose, so an event arriving then reaches only the
		// subclass hook.
		if(_completeDelegates != null)
		{
			foreach(AnimationListenerDelegate hd in _completeDelegates)
			{
				hd();
			}
		}
	}
	
	protected virtual void _onAnimationEvent()
	{
		// Override in subclasses to act on animation event
	}
	
	public void addCompleteDelegate(AnimationListenerDelegate pDelegate)
	{
		_completeDelegates.Add(pDelegate);
	}
	
	public void RemoveCompleteDelegate(AnimationListenerDelegate pDelegate)
	{
		_completeDelegates.Remove(pDelegate);
	}
}
