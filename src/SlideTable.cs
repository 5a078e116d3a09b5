/*
 * A horizontal carousel that moves a list of slidable items, each inside a Sleeve, by one shared
 * horizontal velocity. Pointer drags add to the velocity, and update applies it to every sleeve's
 * slide offset and then damps it. When filled, update wraps offsets around the table width;
 * otherwise it springs the end items back toward ±distanceMax. The Populate overloads lay sleeves
 * out in a grid using counters kept in fields that both share, and update does nothing until one
 * of them reports completion.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;


public class SlideTable : Element
{
    private float _width;

    private int _sliderCount;
    public int sliderCount { get { return _sliderCount; } }

    private int _maxSliders;
    public int maxSliders { get { return _maxSliders; } }

    private float _radius;
    public float radius { get { return _radius; } }

    private float _quarter;
    public float quarter { get { return _quarter; } }

    private float _distanceMin;
    public float distanceMin { get { return _distanceMin; } }

    private float _distanceMax;
    public float distanceMax { get { return _distanceMax; } }

    private bool _enabled = true;
    public bool enabled { get { return _enabled; } set{ _enabled = value; } }

    private IList<ISlidable> _sliders;

    private int _x;
    private int _y;
    private int _i;


    private bool _populationComplete;

    public SlideTable(int pSliderCount, int pMaxSliders, float pMinX, float pMaxX, float pDistanceMin, float pRadius, params object[] pParams) 
        : base(pParams)
	{
        _x = _y = _i = 0;

		_sliders = new List<ISlidable>();

        _sliderCount = pSliderCount;
        _maxSliders = pMaxSliders;

        _width = pMaxX - pMinX;

        _radius = pRadius;
		_distanceMin = pDistanceMin;
        // _quarter is the arc length of a quarter circle of this radius, and _distanceMax lies
        // that far past _distanceMin. Example: radius 2 and distanceMin 1 give quarter ≈ 3.14 and
        // distanceMax ≈ 4.14.
        _quarter = (float)(Math.PI / 2) * _radius;
        _distanceMax = _distanceMin + quarter;

        _populationComplete = false;
    }

    public float width { get { return _width; } }

    public WMPoint velocity { get { return _velocity; } set { _velocity = value; } }

    public bool isFilled()
    {
      
        // Compares the slider count given to the constructor with the maximum, not the number of
        // sleeves added.
        return _sliderCount >= maxSliders;
    }

    // native destroy
    public override void dispose()
    {
        _sliders.Clear();
        _sliders = null;
        base.dispose();
    }
	
    // native input handing
    public bool handleInput(WMPointer pPointer)
    {
        if (!_enabled)
            return false;

        if (pPointer.down)
        {
            // While the pointer is down, horizontal drag feeds velocity at 5%, so a 20-unit drag
            // adds 1. Returning false leaves the input to other handlers.
            _velocity.x += pPointer.deltaPos.x * .05f;
        }

        return false;
    }
	
    // native frame update

    public override void update(float dt)
    {
        if (!_populationComplete)
            return;
        
        // check for bounds since we are spinning
        if (_enabled)
        {
            if (_sliders.Count > 0)
            {
            	if(!isFilled())
                {
    				// When not filled, an end item past the limit pulls velocity back by 75% of
    				// its overshoot: the first item at -5 with _distanceMax 4 adds 0.75. The last
    				// item is read at _sliderCount - 1, so the list must hold at least that many
    				// entries.
    				if(_sliders[0].sleeve.slide < -_distanceMax)
                        _velocity.x += (-_distanceMax - _sliders[0].sleeve.slide) * .75f;
    				else if(_sliders[_sliderCount - 1].sleeve.slide > _distanceMax)
                        _velocity.x += (_distanceMax - _sliders[_sliderCount - 1].sleeve.slide) * .75f;
    			}
            }
        }
        else
        {
            _velocity = _velocity.multiply(0);
        }

        Sleeve s;
		foreach(ISlidable scrollerable in _sliders)
		{
			s = scrollerable.sleeve;
			s.slide += _velocity.x * dt;
			s.updatePositionFromSlide(false);

			// When filled, slides wrap around the table width: with width 20, a slide of 10.5
			// becomes -9.5.
			if(isFilled())
			{
				if(s.slide > _width * .5f)
					s.slide -= _width;
				else if(s.slide < -_width * .5f)
					s.slide += _width;
			}
		}

        // slow down spin
		_velocity.addPoint(_velocity.multiplyCopy(-.1f));
		
		base.update(dt);
	}
	
	// public


	public Sleeve addSleeve(Sleeve pSleeve)
    {
        // Each sleeve gets the table's geometry, so its own range check uses the same limits.
        pSleeve.distanceMin = _distanceMin;
        pSleeve.distanceMax = _distanceMax;
        pSleeve.radius = _radius;
        pSleeve.quarter = _quarter;

        addElement<Sleeve>(pSleeve);
		// The list keeps the sleeve's content cast to ISlidable, and update reaches the sleeve
		// back through its sleeve property.
		_sliders.Add(pSleeve.sleevable as ISlidable);
		
		return pSleeve;
	}

    // sleevable populater

	public bool Populate(WMTweener tween, Card[] cards, CardInfo[] data, int numRows, float cardScale, WMEventDispatcher.EventDelegate onCardClick, string eventId = "solterexBtnClick", bool flipable = false, Card.TypeCard typeCard = Card.TypeCard.None, float xSpacing = 3.75f, float ySpacing = 1)
	{
        CardInfo cardInfo = null;
        SleeveCard sleeve = null;

        // With count 1, each call adds at most one sleeve and returns false, continuing from where
        // the last call stopped through _i, _x and _y. It returns true, and enables update, only
        // once _i reaches cards.Length.
        int count = 1;
        do
        {
            if(_i >= cards.Length)
            {
                _populationComplete = true;
                return true;
            }  

            // _x moves to the next column every numRows items and _y cycles from 1 to numRows.
            // With numRows 2, items 0, 1 and 2 get (x, y) = (1,1), (1,2) and (2,1).
            if(_i % numRows == 0) 
                _x++;
			
			if(_y % numRows == 0)
				_y = 0;
			
			_y++;
			
			if(_i < data.Length)
			{
                cardInfo = data[_i];
			}
			else
			    cardInfo = null;

            sleeve = addSleeve(new SleeveCard(
				tween,
				cardInfo,
                onCardClick,
				eventId,
                this, 
				-width * .5f + (_x - 1) * cardScale * xSpacing,
				-ConstantsApp.VIEW_H * .2f * numRows + (_y - 1) * 4.75f * cardScale * ySpacing + (numRows == 1 ? 1 : .25f),
				-1,
				cardScale,
				cardScale,
                flipable,
                typeCard,
                "id", "Sleeve"
				)) as SleeveCard;
			
			sleeve.render();
			cards[_i] = sleeve.card;

            sleeve = null;
			
			_i++;
		}while(--count > 0);
        return false;
	}

    public bool Populate(WMTweener tween, PackElement[] packs, IList<CardPackInfo> data, int numRows, float cardScale, WMEventDispatcher.EventDelegate onPackClick, string eventId = "solterexBtnClick", float xSpacing = 2.5f, float ySpacing = 1)
    {
        CardPackInfo cardInfo = null;
        SleevePack sleeve = null;

        // count is one more than packs.Length, so a single call keeps going until _i reaches
        // packs.Length and then returns true.
        int count = packs.Length + 1;
        do
        {
            if (_i >= packs.Length)
            {
                _populationComplete = true;
                return true;
            }


            if (_i % numRows == 0)
                _x++;

            if (_y % numRows == 0)
                _y = 0;

            _y++;

            if (_i < data.Count)
            {
                cardInfo = data[_i];
            }
            else
                cardInfo = null;

            sleeve = addSleeve(new SleevePack(
                tween,
                cardInfo,
                onPackClick,
                eventId,
                this,
                -2.5f + (_x - 1) * cardScale * xSpacing, 
                -0.5f,
                -1,
                cardScale,
                cardScale,
                "id", "PackSleeve"
                )) as SleevePack;

            sleeve.render();
            packs[_i] = sleeve.pack;

            sleeve = null;

            _i++;
        } while (--count > 0);
        return false;
    }
}
