/*
 * Wraps a Card in a Sleeve, decides from its lock state and type whether eventDelegate is wired,
 * and adds flipping and card-specific zoom and float. The constructor builds the Card, adds lock
 * art, places it once with updatePositionFromSlide(true) and gives playlist cards a light float.
 * handleInput lets the card take input first and flips it on a press. zoom tweens in or out, and
 * two completion handlers restart the float. _checkSlidePosition turns the sleeve and card effects
 * off past _distanceMax and back on inside it, while the table is filled.
 */
using System;
using UnityEngine;

public class SleeveCard : Sleeve
{
	/// <summary>
	/// False while a flip tween runs, so another press cannot start a second flip.
	/// </summary>
	private bool _flipReady;
	private bool _flippable;

	public SleeveCard(WMTweener tweener, CardInfo cardInfo, WMEventDispatcher.EventDelegate eventDelegate, string eventId, Element parent, float origX = 0, float origY = 0, float origZ = 0, float origScaleX = 0, float origScaleY = 0, bool flipable = false, Card.TypeCard typeCard = Card.TypeCard.None, params object[] parameters) : base(tweener, parent, origX, origY, origZ, origScaleX, origScaleY, parameters)
	{
		// Without CardInfo the card always gets the listener.
		if (cardInfo == null)
		{
			_sleevable = new Card(tweener, this, typeCard, "id", "Card", "dispatchData", WMUtils.paramsToStringObjectDictionary());
			card.dispatcher.addEventListener(eventId, eventDelegate);
		}
		else
		{
			_sleevable = new Card(tweener, this, typeCard, "id", "Card", "cardInfo", cardInfo, "dispatchData", WMUtils.paramsToStringObjectDictionary());

			// When locked, non-playlist cards and Allstar playlist cards get lock art; locked
			// plain playlist cards and all unlocked cards only get the listener.
			if (cardInfo.unlocked == 0)
			{
				if (!(cardInfo is PlaylistInfo) || cardInfo is AllstarInfo)
				{
					switch (typeCard)
					{
						case Card.TypeCard.Collection:
						{
							if (card.info.isIAP)
							{
								// Debug builds draw the same overlays at 0.2 alpha so the art
								// underneath stays visible.
								if (ConstantsDebug.debugEnabled)
								{
									card.addElement<Element>(new Element("asset", "Card_Lock", "y", -2.2f, "z", -0.03f, "scale", 2.0f)).alpha = 0.2f;
									card.addElement<Element>(new Element("asset", "CardPack", "y", 0.7f, "z", -0.04f, "scale", 1.8f)).alpha = 0.2f;
									card.addElement<Element>(new Element("asset", "CardPack_" + card.info.iapPackName, "y", 0.4f, "z", -0.05f, "scale", 1.8f)).alpha = 0.2f;
								}
								else
								{
									card.addElement<Element>(new Element("asset", "Card_Lock", "y", -2.2f, "z", -0.03f, "scale", 2.0f));
									card.addElement<Element>(new Element("asset", "CardPack", "y", 0.7f, "z", -0.04f, "scale", 1.8f));
									card.addElement<Element>(new Element("asset", "CardPack_" + card.info.iapPackName, "y", 0.4f, "z", -0.05f, "scale", 1.8f));
								}
							}
							else
							{
								if (ConstantsDebug.debugEnabled)
								{
									card.addElement<Element>(new Element("asset", "Card_Lock", "z", -0.03f, "scale", 2.0f)).alpha = 0.2f;
								}
								else
								{
									card.addElement<Element>(new Element("asset", "Card_Lock", "z", -0.03f, "scale", 2.0f));
								}
							}

							card.dispatcher.addEventListener(eventId, eventDelegate);
							break;
						}
						case Card.TypeCard.Allstar:
						{
							if (ConstantsDebug.debugEnabled)
							{
								card.addElement<Element>(new Element("asset", "Card_Lock", "z", -0.03f, "scale", 2.0f)).alpha = 0.2f;
							}
							else
							{
								card.addElement<Element>(new Element("asset", "Card_Lock", "z", -0.03f, "scale", 2.0f));
							}
							card.dispatcher.addEventListener(eventId, eventDelegate);
							break;
						}
						// Locked cards of other types get eventDelegate registered only in debug
						// builds.
						default:
						{
							if (ConstantsDebug.debugEnabled)
							{
								card.dispatcher.addEventListener(eventId, eventDelegate);
							}
							break;
						}
					}
				}

				else
				{
					card.dispatcher.addEventListener(eventId, eventDelegate);
				}
			}
			else
			{
				card.dispatcher.addEventListener(eventId, eventDelegate);
			}
		}

		this.addElement<Card>(card);

		_flipReady = true;
		_ready = true;
		_flippable = flipable;

		// Places the card on the curve at once; true lets _checkSlidePosition set the first active
		// state without moving the card.
		updatePositionFromSlide(true);

		if (card.isTypePlaylist())
		{
			startFloat(0.0002f, 4, 1.0995574f, 0.47123894f);
		}
	}

	public Card card
	{
		get
		{
			return _sleevable as Card;
		}
	}

	public bool flipReady
	{
		get
		{
			return _flipReady;
		}
	}

	/// <summary>
	/// While floating, the X wave drives x position and the Y wave drives rotationZ, and render is
	/// called before the base update.
	/// </summary>
	public override void update(float dt)
	{
		if (_doFloat)
		{
			_pos.x = _sineModX.applyWave(_pos.x, dt);
			renderable.rotationZ = _sineModY.applyWave(renderable.rotationZ, dt);
			render();
		}

		base.update(dt);
	}

	public override bool handleInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (card.handleInput(pInput, pPhase, pPointer))
		{
			return true;
		}

		// A press flips only if the card did not take the input, flipping is allowed, no flip is
		// running and the card is not being scratched.
		if ((pPointer != null) && _flippable && _flipReady && pPhase.Equals(INPUT_PHASE.DOWN) && !card.isScratching())
		{
			return doFlipLeft();
		}

		return false;
	}

	/// <summary>
	/// Returns false when the card does not contain the input; otherwise it starts a 0.15 s turn
	/// and returns true.
	/// </summary>
	public bool doFlipLeft()
	{
		if ((_sleevable != null) && (_sleevable is Card))
		{
			if (!card.containsInput)
			{
				return false;
			}

			card.startedFlip();
			_flipReady = false;
			// Targets the nearest multiple of 180 minus 180, so each flip turns half a turn the
			// same way: rotationY 0 goes to −180, and 170 rounds to 180 and goes to 0.
			_tweener.tween(_render, 0.15f, WMTweener.tweenDict("rotationY", Mathf.Round(_render.rotationY / 180.0f) * 180.0f - 180.0f)).onComplete(_onFlipComplete);
			RalnoTec.instance.sound.playClip("swishv1", 1.0f, false, false, false, 1.0f);
		}

		return true;
	}

	private void _onFlipComplete(params object[] pParams)
	{
		if ((_sleevable != null) && (_sleevable is Card))
		{
			card.completedFlip();
		}

		_flipReady = true;
	}

	/// <summary>
	/// While the card is being scratched nothing changes and the current zoomed state is returned.
	/// </summary>
	public override bool zoom(float x = 0.0f, float y = 0.0f, float z = -3)
	{
		if (!card.isScratching())
		{
			_zoomReady = false;
			if (_zoomed == false)
			{
				_zoomed = true;
				card.toggleEffects(true, false);
				_tweener.tween(_pos, 0.2f, WMTweener.tweenDict("x", x, "y", y, "z", z), true, "quad", 0.0f);
				_tweener.tween(_render, 0.2f, WMTweener.tweenDict("scaleX", Mathf.Max(1.0f, _origScaleX), "scaleY", Mathf.Max(1.0f, _origScaleY), "rotationX", 0), true).onComplete(_onZoomComplete);

				pos.z -= 2;
			}
			else
			{
				_zoomed = false;
				card.toggleEffects(false, false);
				_tweener.tween(_pos, 0.1f, WMTweener.tweenDict("x", _slidePoint.x, "y", _slidePoint.y, "z", _slidePoint.z), true, "ease");
				float scaleX = _origScaleX;
				float scaleY = _origScaleY;
				// Zooming out ends in _onZoomOutComplete instead of _onZoomComplete.
				_tweener.tween(_render, 0.2f, WMTweener.tweenDict("scaleX", scaleX, "scaleY", scaleY)).onComplete(_onZoomOutComplete);
			}

			RalnoTec.instance.sound.playClip("swish10", 1.0f, true, false, false, 1.0f);
		}
		return _zoomed;
	}

	/// <summary>
	/// Playlist cards restart with a smaller float; other cards get the base float.
	/// </summary>
	protected override void _onZoomComplete(params object[] pParams)
	{
		_zoomReady = true;
		if (card.isTypePlaylist())
		{
			stopFloat();
			startFloat(0.0005f, 1, 1.0995574f, 0.47123894f);
		}
		else
		{
			startFloat(0.003f, 5, 1.0995574f, 0.47123894f);
		}
	}

	/// <summary>
	/// Clears the card's isNew flag and stops floating; only playlist cards resume their light
	/// float.
	/// </summary>
	protected void _onZoomOutComplete(params object[] pParams)
	{
		card.info.isNew = false;
		_zoomReady = true;
		stopFloat();

		if (card.isTypePlaylist())
		{
			startFloat(0.0002f, 4, 1.0995574f, 0.47123894f);
		}
	}

	/// <summary>
	/// Does nothing without a table or while table.isFilled() is false. Past ±_distanceMax the
	/// sleeve is deactivated and stops floating; inside that range it is reactivated.
	/// </summary>
	protected override void _checkSlidePosition(bool init)
	{
		if (table == null)
		{
			return;
		}

		if (init)
		{
			if ((_slide <= -_distanceMax || _slide >= _distanceMax) && _active)
			{
				if (!table.isFilled())
				{
					return;
				}

				_active = false;
				setActive(false);
				stopFloat();
			}
			else if (_active == false)
			{
				if (!table.isFilled())
				{
					return;
				}
				_active = true;
				setActive(true);
			}
		}
		else
		{
			if (_active)
			{
				if (_slide <= -_distanceMax || _slide >= _distanceMax)
				{
					if (!table.isFilled())
					{
						return;
					}
	
					_active = false;
					setActive(false);
					stopFloat();
					// When deactivated while sliding, the float offset is dropped by snapping x
					// and y back onto the curve.
					_pos.x = _slidePoint.x;
					_pos.y = _slidePoint.y;
				}
			}
			else if (_active == false)
			{
				if (_slide > -_distanceMax && _slide < _distanceMax)
				{
					if (!table.isFilled())
					{
						return;
					}
					setActive(true);
					_active = true;
				}
			}
		}
	}

	/// <summary>
	/// Card effects follow the active state.
	/// </summary>
	public override void setActive(bool pActive)
	{
		base.setActive(pActive);
		card.toggleEffects(pActive, false);
	}
}
