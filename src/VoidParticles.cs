/*
 * Reads the saved story state once at construction. Only in Story4 does it give this element a
 * slow float in x and y with a random phase, applied by update each frame; in other states it
 * stays still.
 */
using UnityEngine;

public class VoidParticles : Element
{
	private StoryState _storyState;
	private SineMod _sineModX;
	private SineMod _sineModY;

	public VoidParticles(params object[] pParams) : base(pParams)
	{
		_getStoryState();
	}

	public override void dispose()
	{
		_sineModX = null;
		_sineModY = null;

		base.dispose();
	}

	public override void update(float dt)
	{
		// Only Story4 created the wave objects, so other states skip them.
		switch (_storyState)
		{
			case StoryState.Story4:
			{
				pos.x = _sineModX.applyWave(pos.x, dt);
				pos.y = _sineModY.applyWave(pos.y, dt);

				break;
			}
		}

		base.update(dt);
	}

	protected override void _init(WMDictionary<string, object> pDict)
	{
		base._init(pDict);
	}

	private void _getStoryState()
	{
		_storyState = SaveManager.instance.saveData.storyData.storyState;
		switch (_storyState)
		{
			case StoryState.Story4:
			{
				_doFloat();
				break;
			}
		}
	}

	/// <summary>
	/// Reuses existing wave objects by stopping them before a new wave starts.
	/// </summary>
	private void _doFloat()
	{
		//Config float
		if (_sineModX == null)
		{
			_sineModX = new SineMod();
		}
		else
		{
			_sineModX.stop();
		}

		if (_sineModY == null)
		{
			_sineModY = new SineMod();
		}
		else
		{
			_sineModY.stop();
		}

		//do float
		_sineModX.doWave(0.0005f, 0.15707964f, WMUtils.getRandom(0, Mathf.PI * 2.0f));
		_sineModY.doWave(0.0005f, 0.15707964f, WMUtils.getRandom(0, Mathf.PI * 2.0f));
	}
}
