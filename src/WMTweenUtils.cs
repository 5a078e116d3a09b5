/*
 * Static presets that queue tween sequences on a WMTweener for an Element: bounces and rocks scale
 * or rotate its renderable, while slides and slams move its pos. The first step of each preset
 * overwrites, which clears that thread on the target, and later steps are appended so they play in
 * order. The last def is returned, so a caller's onComplete fires when the whole sequence ends.
 * The flip signs and _workPoint are shared scratch state that is valid only during the current
 * call.
 */
using UnityEngine;

	public class WMTweenUtils : MonoBehaviour
	{
		private static float _flipX;
		private static float _flipY;
		private static WMPoint __workPoint;
		private static WMTweenDef _def;

		/// <summary>
		/// The delay applies only to the first step, since later steps already wait in the queue.
		/// With pDoInit the renderable is shown at 0.1 scale; it then grows to 1.1 in 0.15 s and
		/// settles to 1 in 0.15 s.
		/// </summary>
		public static WMTweenDef easeBounceIn(Element pTarget, WMTweener pTweener, bool pDoInit  = true, float pDelay = 0)
		{
			_storeScaleFlipState(pTarget);
			if (pDoInit)
			{
				pTarget.renderable.visible = true;
				pTarget.renderable.scaleX = 0.1f * _flipX;
				pTarget.renderable.scaleY = 0.1f * _flipY;
			}
			pTweener.tween(pTarget.renderable, 0.15f, WMTweener.tweenDict("scaleX", 1.1f * _flipX, "scaleY", 1.1f * _flipY), true, "easeOut", pDelay, "def");
			return pTweener.tween(pTarget.renderable, 0.15f, WMTweener.tweenDict("scaleX", 1 * _flipX, "scaleY", 1 * _flipY), false, "easeIn", 0, "def");
		}

		/// <summary>
		/// Goes from the current scale, or from 1 with pDoInit, up to 1.1 and then down to 0.1 over
		/// 0.3 s. The renderable stays visible.
		/// </summary>
		public static WMTweenDef easeBounceOut(Element pTarget, WMTweener pTweener, bool pDoInit  = false, float pDelay = 0)
		{
			_storeScaleFlipState(pTarget);
			if (pDoInit)
			{
				pTarget.renderable.visible = true;
				pTarget.renderable.scaleX = 1.0f * _flipX;
				pTarget.renderable.scaleY = 1.0f * _flipY;
			}
			pTweener.tween(pTarget.renderable, 0.15f, WMTweener.tweenDict("scaleX", 1.1f * _flipX, "scaleY", 1.1f * _flipY), true, "easeOut", pDelay, "def");
			return pTweener.tween(pTarget.renderable, 0.15f, WMTweener.tweenDict("scaleX", 0.1f * _flipX, "scaleY", 0.1f * _flipY), false, "easeIn", 0, "def");
		}

		/// <summary>
		/// Same rise as easeBounceIn, but the settle to 1 takes 0.5 s with elasticOut.
		/// </summary>
		public static WMTweenDef easeElasticBounceIn(Element pTarget, WMTweener pTweener, bool pDoInit = true, float pDelay = 0)
		{
			_storeScaleFlipState(pTarget);
			if (pDoInit)
			{
				pTarget.renderable.visible = true;
				pTarget.renderable.scaleX = 0.1f * _flipX;
				pTarget.renderable.scaleY = 0.1f * _flipY;
			}
			pTweener.tween(pTarget.renderable, 0.15f, WMTweener.tweenDict("scaleX", 1.1f * _flipX, "scaleY", 1.1f * _flipY), true, "easeOut", pDelay, "def");
			return pTweener.tween(pTarget.renderable, 0.5f, WMTweener.tweenDict("scaleX", 1 * _flipX, "scaleY", 1 * _flipY), false, "elasticOut", 0f, "def");
		}
		
		public static WMTweenDef easeRockBounceIn(Element pTarget, WMTweener pTweener, float pRockAngle, bool pDoInit  = true, float pDelay = 0)
		{
			_storeScaleFlipState(pTarget);
			if (pDoInit)
			{
				pTarget.renderable.visible = true;
				pTarget.renderable.scaleX = 0.1f * _flipX;
				pTarget.renderable.scaleY = 0.1f * _flipY;
				pTarget.renderable.rotationZ = 0;
			}
			
			pTweener.tween(pTarget.renderable, 0.15f, WMTweener.tweenDict("scaleX", 1.1f * _flipX, "scaleY", 1.1f * _flipY, "rotationZ", pRockAngle), true, "easeOut", pDelay, "def");
			// The settle step returns rotationZ to 0, as easeRockBounceOut does.
			return pTweener.tween(pTarget.renderable, 0.15f, WMTweener.tweenDict("scaleX", 1 * _flipX, "scaleY", 1 * _flipY, "rotationZ", 0), false, "easeIn", 0, "def");
		}
		
		
		/// <summary>
		/// Has no init step and starts from the current scale and rotation. It rises to 1.1 at
		/// pRockAngle, then shrinks to 0.1 while turning back to 0.
		/// </summary>
		public static WMTweenDef easeRockBounceOut(Element pTarget, WMTweener pTweener, float pRockAngle, float pDelay = 0)
		{
			_storeScaleFlipState(pTarget);
			pTweener.tween(pTarget.renderable, 0.15f, WMTweener.tweenDict("scaleX", 1.1f * _flipX, "scaleY", 1.1f * _flipY, "rotationZ", pRockAngle), true, "easeOut", pDelay, "def");
			return pTweener.tween(pTarget.renderable, 0.15f, WMTweener.tweenDict("scaleX", 0.1f * _flipX, "scaleY", 0.1f * _flipY, "rotationZ", 0), false, "easeIn", 0, "def");
		}
		
		
		public static WMTweenDef easeSlideInFromDir(Element pTarget, WMTweener pTweener, TWEEN_DIR pDir, float pDelay = 0)
		{
			// The offset point is passed by value, so easeSlideIn overwriting _workPoint later
			// does not change the start.
			_workPoint.toPoint(pTarget.pos);
			_modifyWorkPointByDir(pDir);
			return easeSlideIn(pTarget, pTweener, _workPoint.x, _workPoint.y, pDelay);
		}
		
		
		public static WMTweenDef easeSlideIn(Element pTarget, WMTweener pTweener, float pStartX, float pStartY, float pDelay = 0)
		{
			// Saves pos before the jump because it becomes the destination; setting pos first
			// would slide back to the start point.
			_workPoint.toPoint(pTarget.pos);
			pTarget.pos.x = pStartX;
			pTarget.pos.y = pStartY;
			pTarget.renderable.visible = true;
			return pTweener.tween(pTarget.pos, 0.5f, WMTweener.tweenDict("x", _workPoint.x, "y", _workPoint.y), true, "easeOut", pDelay, "def");
		}

		public static WMTweenDef easeSlideOutToDir(Element pTarget, WMTweener pTweener, TWEEN_DIR pDir, float pDelay = 0)
		{
			_workPoint.toPoint(pTarget.pos);
			_modifyWorkPointByDir(pDir);
			return easeSlideOut(pTarget, pTweener, _workPoint.x, _workPoint.y, pDelay);
		}
		
		public static WMTweenDef easeSlideOut(Element pTarget, WMTweener pTweener, float pDestX, float pDestY, float pDelay = 0)
		{
			pTarget.renderable.visible = true;
			return pTweener.tween(pTarget.pos, 0.5f, WMTweener.tweenDict("x", pDestX, "y", pDestY), true, "easeIn", pDelay, "def");
		}

		/// <summary>
		/// The point two view sizes away in pDir becomes easeSlamIn's destination.
		/// </summary>
		public static WMTweenDef easeSlamInFromDir(Element pTarget, WMTweener pTweener, TWEEN_DIR pDir, float pDelay = 0)
		{
			_workPoint.toPoint(pTarget.pos);
			_modifyWorkPointByDir(pDir);
			return easeSlamIn(pTarget, pTweener, _workPoint.x, _workPoint.y, pDelay);
		}

		public static WMTweenDef easeSlamIn(Element pTarget, WMTweener pTweener, float pDestX, float pDestY, float pDelay = 0)
		{
			pTarget.renderable.visible = true;
			// Works out the offset from destination to start; the overshoot goes in the opposite
			// direction, so it is subtracted from the destination.
			_workPoint.to(pTarget.pos.x, pTarget.pos.y, 0);
			_workPoint.subtract(pDestX, pDestY, 0);
			_workPoint.normalizeTo(_workPoint.length * 0.15f);
			// Example: pos (100, 0) and destination (0, 0) give an offset of (100, 0) scaled to
			// length 15. The steps then run 0.3 s to (0, 0), 0.15 s to (-15, 0), and 0.15 s back
			// to (0, 0).
			pTweener.tween(pTarget.pos, 0.3f, WMTweener.tweenDict("x", pDestX, "y", pDestY), true, "easeIn", pDelay, "def");
			pTweener.tween(pTarget.pos, 0.15f, WMTweener.tweenDict("x", (pDestX - _workPoint.x), "y", (pDestY - _workPoint.y)), false, "easeOut", 0f, "def");
			return pTweener.tween(pTarget.pos, 0.15f, WMTweener.tweenDict("x", pDestX, "y", pDestY), false, "easeIn", 0f, "def");
		}
		
		/// <summary>
		/// Uses the jiggle thread, so it can run alongside a def-thread preset on the same
		/// renderable; its first step clears any earlier jiggle. With magnitude 1, rotationZ swings
		/// +10, -10, +5, -5 and back over 0.72 s. A magnitude of 0 gives zero-length steps that all
		/// finish in one update.
		/// </summary>
		public static WMTweenDef jiggleRotation(Element pTarget, WMTweener pTweener, float pMagnitude, float pDuration, float pDelay = 0)
		{
			_workPoint.x = pTarget.renderable.rotationX;
			_workPoint.y = pTarget.renderable.rotationY;
			_workPoint.z = pTarget.renderable.rotationZ;
			pTweener.tween(pTarget.renderable, 0.08f * Mathf.Abs(pMagnitude), WMTweener.tweenDict("rotationZ", (_workPoint.z + 10 * pMagnitude)), true, "ease", pDelay, "jiggle");
			pTweener.tween(pTarget.renderable, 0.16f * Mathf.Abs(pMagnitude), WMTweener.tweenDict("rotationZ", (_workPoint.z - 10 * pMagnitude)), false, "ease", 0f, "jiggle");
			pTweener.tween(pTarget.renderable, 0.16f * Mathf.Abs(pMagnitude), WMTweener.tweenDict("rotationZ", (_workPoint.z + 5 * pMagnitude)), false, "ease", 0f, "jiggle");
			pTweener.tween(pTarget.renderable, 0.16f * Mathf.Abs(pMagnitude), WMTweener.tweenDict("rotationZ", (_workPoint.z - 5 * pMagnitude)), false, "ease", 0f, "jiggle");
			return pTweener.tween(pTarget.renderable, 0.16f * Mathf.Abs(pMagnitude), WMTweener.tweenDict("rotationZ", _workPoint.z), false, "ease", 0f, "jiggle");
		}
		
		private static void _storeScaleFlipState(Element pTarget)
		{
			// Sign of each scale, so a mirrored sprite stays mirrored: scaleX -0.5 gives -1, and a
			// 1.1 target becomes -1.1. Zero counts as positive.
			_flipX = pTarget.renderable.scaleX < 0 ? -1 : 1;
			_flipY = pTarget.renderable.scaleY < 0 ? -1 : 1;
		}
		
		/// <summary>
		/// Created on first read. Assigning a point copies its values into the shared instance;
		/// assigning null disposes it, and the next read creates a new one.
		/// </summary>
		private static WMPoint _workPoint
		{
			get {
				if (__workPoint == null)
				{
					__workPoint = new WMPoint(0,0,0);
				}
				return __workPoint;
			}
			set {
				if (value == null){
					__workPoint.dispose();
					__workPoint = null;
				}else{
					__workPoint.toPoint(value);
				}
			}
		}
		/// <summary>
		/// The two switches adjust x and then y independently. TOP_RIGHT adds two view widths to x
		/// and subtracts two view heights from y, RIGHT changes only x, and unlisted values change
		/// nothing.
		/// </summary>
		private static void _modifyWorkPointByDir(TWEEN_DIR pDir)
		{
			switch(pDir)
			{
				case TWEEN_DIR.TOP_RIGHT:
				case TWEEN_DIR.RIGHT:
				case TWEEN_DIR.BOTTOM_RIGHT:
					_workPoint.x += ConstantsApp.VIEW_W * 2;
					break;
				case TWEEN_DIR.BOTTOM_LEFT:
				case TWEEN_DIR.LEFT:
				case TWEEN_DIR.TOP_LEFT:
					_workPoint.x -= ConstantsApp.VIEW_W * 2;
					break;
				default:
					break;
			}
			switch(pDir)
			{
				case TWEEN_DIR.TOP:
				case TWEEN_DIR.TOP_RIGHT:
				case TWEEN_DIR.TOP_LEFT:
					_workPoint.y -= ConstantsApp.VIEW_H * 2;
					break;
				case TWEEN_DIR.BOTTOM_RIGHT:
				case TWEEN_DIR.BOTTOM:
				case TWEEN_DIR.BOTTOM_LEFT:
					_workPoint.y += ConstantsApp.VIEW_H * 2;
					break;
				default:
					break;
			}
		}
		
	}
