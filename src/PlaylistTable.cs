/*
 * Shows a row of twelve card slots on a mirrored backdrop, where game cards can be dropped in,
 * scrolled sideways and read back as a list of game names. add puts a DraggableCard into a Slot
 * and stores its GameInfo in _games under the same index, while remove and reset clear them; _id
 * and _numDoNothing keep running counts across these calls. handleInput turns pointer drags into
 * _velocity. update clamps that velocity so the row stays in range, moves each slot's slide value
 * and has Slot.updatePositionFromSlide bend it onto a curve. getSlotId maps a point to the slot
 * under it.
 */
using System;
using UnityEngine;

public class PlaylistTable : Element
{
	// Private

	private PlaylistTable.Slot[] _slots;
	private AnimatedElement[] _slotsGlow;
	private GameInfo[] _games;
	private WMTweener _tweener;
	/// <summary>
	/// Raised by add and lowered by remove; isAtSaveCapacity compares it with _saveCapacity.
	/// </summary>
	private int _id = 0;
	/// <summary>
	/// Number of placed cards whose mechanic is Stop; add refuses a third one.
	/// </summary>
	private int _numDoNothing = 0;

	private bool _enabled = true;

	private int _numSlots = 12;
	private int _saveCapacity = 6;

	public PlaylistTable(WMTweener pTweener, params object[] pParams) : base(pParams)
	{
		_slots = new PlaylistTable.Slot[_numSlots];
		_slotsGlow = new AnimatedElement[_numSlots];
		_games = new GameInfo[_numSlots];

		_tweener = pTweener;

		// Background
		addElement(new Element("asset", "Builder_Body", "scale", 0.5f, "x", -2.35f, "y", 0.0f));
		// Negative scaleX mirrors the same body art on the right so the two halves meet at the
		// centre.
		addElement(new Element("asset", "Builder_Body", "scaleX", -0.5f, "scaleY", 0.5f, "x", 2.35f, "y", 0.0f));

		// Table slots
		for (int i = 0; i < _numSlots; i++)
		{
			_slots[i]					= addElement<PlaylistTable.Slot>			(new PlaylistTable.Slot("asset", "Builder_EmptyCard", "x", 1.375f * i, "scale", 0.5f, "y", 0.7f));
			_slotsGlow[i]				= _slots[i].addElement<AnimatedElement>		(new AnimatedElement("asset", "ButtonEffects", "x", 0.15f)).animate("Playlist Glow");

			// The origX setter also writes pos.x, so this replaces the 1.375 spacing above: slots
			// end up 1.5 apart, with slot 0 at 0.
			_slots[i].origX = 1.5f * i;
			// Scale shrinks as the slot moves away from the centre; at pos.x 0 it is 1.35 * 0.35 =
			// 0.4725.
			_slots[i].origScaleX = _slots[i].origScaleY = (1.35f - Mathf.Abs(_slots[i].pos.x / ConstantsApp.VIEW_W * 0.5f)) * 0.35f;
			// Each later slot sits 0.01 further back in z, which decides which slot getSlotId
			// prefers when slots overlap.
			_slots[i].origZ = -3f + i * 0.01f;
			_slots[i].origY = 0.0f;
			// slide starts equal to the x position (1.5 * i), so slot 0 starts exactly on the left
			// bound that update enforces.
			_slots[i].slide = _slots[i].pos.x;
		}
	}

	/// <summary>
	/// Only gates handleInput; it does not touch the cards, unlike enable and disable below.
	/// </summary>
	public bool enabled
	{
		get
		{
			return _enabled;
		}
		set
		{
			_enabled = value;
		}
	}

	public void disable()
	{
		for (int i = 0; i < _slots.Length; i++)
		{
			if (_slots[i].draggableCard != null)
			{
				_slots[i].draggableCard.disable();
			}
		}
	}

	public void enable()
	{
		for (int i = 0; i < _slots.Length; i++)
		{
			if (_slots[i].draggableCard != null)
			{
				_slots[i].draggableCard.enable();
			}
		}
	}

	/// <summary>
	/// Counts the non-empty entries first so the array is sized exactly, then copies names in slot
	/// order. With games in slots 2 and 5 the result has length 2; with no games it is an empty
	/// array.
	/// </summary>
	public string[] getCleanGames()
	{
		int numGames = 0;
		for (int i = 0; i < _games.Length; i++)
		{
			if (_games[i] != null)
			{
				numGames++;
			}
		}

		String[] cleanGames = new string[numGames];
		numGames = 0;
		for (int i = 0; i < _games.Length; i++)
		{
			if (_games[i] != null)
			{
				cleanGames[numGames] = _games[i].name;
				numGames++;
			}
		}

		return cleanGames;
	}

	public bool isAtSaveCapacity()
	{
		if (_id >= _saveCapacity)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns false for a slot outside 0..11, a null GameInfo or a third Stop card. Otherwise it
	/// replaces any card already in the slot, wires pDelegate to the new card's DOWN event, hides
	/// the slot's glow and stores the info.
	/// </summary>
	public bool add(GameInfo pGameInfo, int pSlot, WMEventDispatcher.EventDelegate pDelegate)
	{
		if ((pSlot < 0) || pGameInfo == null || (pSlot >= 12))
		{
			return false;
		}

		if (pGameInfo.mechanic.Equals(MECHANIC.Stop))
		{
			// Refusing here leaves the slot and both counters unchanged and shows a notification
			// with a voice clip instead.
			if (_numDoNothing == 2)
			{
				RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_create_notification",
																  "notification", "notification.createDoNothing",
																  "width", 7.0f));
				RalnoTec.instance.sound.playClip("WB_076_EN", 1.0f, true, false, false, 1.0f);
				//Checks if player is trying to execute a Do Nothing action when 2 are already in code area

				return false;
			}
			_numDoNothing++;
		}
		// make sure card isn't already inserted; remove lowers the count, so the new card raises it
		if (_slots[pSlot].draggableCard != null)
		{
			Debug.Log("REMOVING OLD CARD");
			remove(pSlot);
		}
		_id++;

		// The new card sits at z -0.01 relative to its slot, in front of the slot art.
		_slots[pSlot].addDraggableCard(new DraggableCard(_tweener, "id", "Draggable", "z", -0.01f), pGameInfo, pSlot);
		_slots[pSlot].draggableCard.dispatcher.addEventListener(ButtonBase.DOWN, pDelegate);
		_slotsGlow[pSlot].renderable.visible = false;
		_games[pSlot] = pGameInfo;

		return true;
	}

	public override void dispose()
	{
		for (int i = 0; i < _slots.Length; i++)
		{
			_slots[i] = null;
		}

		for (int i = 0; i < _slotsGlow.Length; i++)
		{
			_slotsGlow[i] = null;
		}

		for (int i = 0; i < _games.Length; i++)
		{
			_games[i] = null;
		}

		_slots = null;
		_slotsGlow = null;
		_games = null;
		_tweener = null;

		base.dispose();
	}

	/// <summary>
	/// Builds a rect of each slot's rendered size, centred at the slot position plus the table
	/// position. Returns the index of the slot that contains p with the smallest z, or -1 when no
	/// slot contains it.
	/// </summary>
	public int getSlotId(Vector3 p)
	{
		WMRect rect = new WMRect(0, 0, 0, 0);
		float minZ = float.PositiveInfinity;
		int resultSlot = -1;

		for (int i = 0; i < _numSlots; i++)
		{
			rect.toWH(_slots[i].renderable.width, _slots[i].renderable.height);
			rect.centerX = _slots[i].pos.x + pos.x;
			rect.centerY = _slots[i].pos.y + pos.y;

			if (rect.containsVector3(p) && (_slots[i].pos.z < minZ))
			{
				resultSlot = i;
				minZ = _slots[i].pos.z;
			}
		}

		return resultSlot;
	}

	/// <summary>
	/// Adds horizontal drag to _velocity only while the pointer is down; always returns false, so
	/// the input is never marked as handled here.
	/// </summary>
	public bool handleInput(WMPointer pPointer)
	{
		if (_enabled == false)
		{
			return false;
		}

		if (pPointer.down)
		{
			_velocity.x += pPointer.deltaPos.x * 0.03f;
		}

		return false;
	}

	public override void update(float dt)
	{
		// Keep positions in bounds
		if (_slots[0].slide + (_velocity.x * dt) > 0)
		{
			// Slot 0's slide may not go above 0, so velocity is cut to land it on 0 this frame.
			// E.g. slide -0.3, velocity 20, dt 0.02 gives -0.3 + 0.4 > 0, so velocity becomes 15
			// and slide ends at 0.
			_velocity.x = -_slots[0].slide / dt;
		}
		else if (_slots[(_numSlots - 1)].slide + (_velocity.x * dt) < 0)
		{
			// Likewise the last slot's slide may not go below 0, which limits scrolling to where
			// the last slot reaches the centre.
			_velocity.x = -_slots[(_numSlots - 1)].slide / dt;
		}

		for (int i = 0; i < _numSlots; i++)
		{
			_slots[i].slide += _velocity.x * dt;
			_slots[i].updatePositionFromSlide();
		}

		// Adds -0.1 times the velocity each frame, a per-frame rather than per-second damping;
		// remainders under 0.01 are then zeroed so the row comes to rest.
		_velocity.addPoint(_velocity.multiplyCopy(-0.1f));
		if (_velocity.x < 0.01f && _velocity.x > -0.01f)
		{
			_velocity.x = 0.0f;
		}

		base.update(dt);
	}

	/// <summary>
	/// Needs a valid index. _id drops whenever the slot exists, even with no card in it, and
	/// _numDoNothing drops only when the removed card's mechanic is Stop. The glow restarts to show
	/// the slot as empty.
	/// </summary>
	public void remove(int pSlot)
	{
		if (_slots[pSlot] != null && _slotsGlow[pSlot] != null)
		{
			Debug.Log("REMOVING CARD");
			_id--;

			DraggableCard temp = _slots[pSlot].draggableCard;
			if (temp != null && (temp.info as GameInfo).mechanic.Equals(MECHANIC.Stop))
			{
				_numDoNothing--;
				Debug.Log("POOF");
			}

			_slots[pSlot].reset();
			_slotsGlow[pSlot].setActive(true);
			_slotsGlow[pSlot].animate("Playlist Glow");
			_games[pSlot] = null;
		}
	}

	/// <summary>
	/// remove lowers _id for every slot, not only filled ones, so both counters are zeroed after
	/// the loop.
	/// </summary>
	public void reset()
	{
		for (int i = 0; i < _numSlots; i++)
		{
			remove(i);
		}

		_id = 0;
		_numDoNothing = 0;
	}

	// Slot class
	private class Slot : Element
	{
		/// <summary>
		/// The card currently in this slot, or null; set by addDraggableCard and cleared by reset
		/// and dispose.
		/// </summary>
		private DraggableCard _draggableCard;
		protected WMPoint _deltaSlide;
		protected WMPoint _slidePoint;
		/// <summary>
		/// The orig values are the rest pose; their setters also write _pos, _slidePoint or the
		/// renderer, so all of them start equal.
		/// </summary>
		protected float _origX;
		protected float _origY;
		protected float _origZ;
		protected float _origScaleX;
		protected float _origScaleY;
		protected float _slide;
		protected float _distanceMin;
		protected float _distanceMax;
		protected float _radius;
		protected float _quarter;

		/// <summary>
		/// Fixed curve: radius 4 and _distanceMin 0, so the bend is a quarter circle with arc
		/// length 2π ≈ 6.28, which is also _distanceMax.
		/// </summary>
		public Slot(params object[] pParams) : base(pParams)
		{
			_radius = 4;
			_distanceMin = 0;
			_quarter = (float)(Math.PI / 2.0f) * _radius;
			_distanceMax = _distanceMin + _quarter;

			_deltaSlide = new WMPoint(0.0f, 0.0f, 0.0f);
			_slidePoint = new WMPoint(0.0f, 0.0f, 0.0f);
		}

		public DraggableCard draggableCard
		{
			get
			{
				return _draggableCard;
			}
		}

		public float origX
		{
			get
			{
				return _origX;
			}
			set
			{
				_origX = _slidePoint.x = _pos.x = value;
			}
		}

		public float origY
		{
			get
			{
				return _origY;
			}
			set
			{
				_origY = _slidePoint.y = _pos.y = value;
			}
		}

		public float origZ
		{
			get
			{
				return _origZ;
			}
			set
			{
				_origZ = _slidePoint.z = _pos.z = value;
			}
		}

		public float origScaleX
		{
			get
			{
				return _origScaleX;
			}
			set
			{
				_origScaleX = _render.scaleX = value;
			}
		}

		public float origScaleY
		{
			get
			{
				return _origScaleY;
			}
			set
			{
				_origScaleY = _render.scaleY = value;
			}
		}

		public float slide
		{
			get
			{
				return _slide;
			}
			set
			{
				_slide = value;
			}
		}

		public override void dispose()
		{
			_deltaSlide.dispose();
			_slidePoint.dispose();

			_draggableCard = null;

			_deltaSlide = null;
			_slidePoint = null;

			base.dispose();
		}

		/// <summary>
		/// reset runs first so any existing card is flagged for deletion before the new one is
		/// added; the new card is then centred in the slot at x, y 0.
		/// </summary>
		public void addDraggableCard(DraggableCard pDraggableCard, CardInfo pCardInfo, int pSlot)
		{
			reset();
			_draggableCard = addElement<DraggableCard>(pDraggableCard);
			_draggableCard.updateCard(pCardInfo, pSlot);
			_draggableCard.pos.x = _draggableCard.pos.y = 0.0f;
			_draggableCard.setButtonScaleBase(0.4f, 0.4f, 1.0f);
		}

		/// <summary>
		/// Flags the card with doDelete instead of disposing it here, and drops the reference so
		/// draggableCard reads null at once.
		/// </summary>
		public void reset()
		{
			if (_draggableCard != null)
			{
				_draggableCard.doDelete = true;
				_draggableCard = null;
			}
		}

		/// <summary>
		/// Within ±_distanceMax the slot follows a quarter circle of radius 4, rising and moving
		/// back as it goes outward; beyond that, x holds at ±4 and z drifts slowly. The target
		/// minus _slidePoint is added to both _slidePoint and _pos, so other offsets in _pos are
		/// kept. E.g. slide 2: theta 0.5, x = 4·sin 0.5 ≈ 1.92, y rises by (4 − 3.51)·0.1 ≈ 0.049
		/// and z by ≈ 0.098.
		/// </summary>
		public virtual void updatePositionFromSlide(bool pInit = false)
		{
			// Floor
			float theta = 0.0f;
			float deltaX = 0.0f;
			float deltaZ = 0.0f;
			if (_slide <= -_distanceMin && _slide > -_distanceMax)
			{
				theta = (-_slide - _distanceMin) / _radius;
				deltaX = -Mathf.Sin(theta) * _radius;
				deltaZ = Mathf.Cos(theta) * _radius;
				_deltaSlide.x = -_distanceMin + deltaX - _slidePoint.x;
				_deltaSlide.y = _origY + (_radius - deltaZ) * 0.1f - _slidePoint.y;
				_deltaSlide.z = _origZ + (_radius - deltaZ) * 0.2f - _slidePoint.z;
				theta *= -1.0f;
			}
			else if (_slide > -_distanceMin && _slide < _distanceMin)
			{
				_deltaSlide.x = _slide - _slidePoint.x;
				_deltaSlide.y = _origY - _slidePoint.y;
				_deltaSlide.z = _origZ - _slidePoint.z;
			}
			else if (_slide >= _distanceMin && _slide < _distanceMax)
			{
				theta = (_slide - _distanceMin) / _radius;
				deltaX = Mathf.Sin(theta) * _radius;
				deltaZ = Mathf.Cos(theta) * _radius;
				_deltaSlide.x = _distanceMin + deltaX - _slidePoint.x;
				_deltaSlide.y = _origY + (_radius - deltaZ) * 0.1f - _slidePoint.y;
				_deltaSlide.z = _origZ + (_radius - deltaZ) * 0.2f - _slidePoint.z;
			}

			// Sides
			else if (_slide <= -_distanceMin - _quarter)
			{
				_deltaSlide.x = -(_distanceMin + _radius) - _slidePoint.x;
				_deltaSlide.y = _origY + _radius * 0.1f - _slidePoint.y;
				_deltaSlide.z = _origZ + _radius * 0.2f - ((_slide + (_distanceMin + _radius)) * 0.015f) - _slidePoint.z;
			}
			else if (_slide >= _distanceMin + _quarter)
			{
				_deltaSlide.x = _distanceMin + _radius - _slidePoint.x;
				_deltaSlide.y = _origY + _radius * 0.1f - _slidePoint.y;
				_deltaSlide.z = _origZ + _radius * 0.2f + ((_slide - (_distanceMin + _radius)) * 0.015f) - _slidePoint.z;
			}

			_slidePoint.addPoint(_deltaSlide);

			_pos.addPoint(_deltaSlide);
			_checkSlidePosition(pInit);

			// Scale is recomputed from the new position with the same formula as in the table
			// constructor.
			renderable.scaleX = renderable.scaleY = (1.35f - Mathf.Abs(pos.x / ConstantsApp.VIEW_W * 0.5f)) * 0.35f;
		}

		protected void _checkSlidePosition(bool init)
		{
		}
	}
}
