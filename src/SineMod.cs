/*
 * Adds a sine offset to a value. After doWave, each applyWave call advances time by dt and returns
 * pValue + amplitude·sin(angularFrequency·t + phase). While inactive, applyWave returns the value
 * unchanged.
 */
using UnityEngine;

public class SineMod
{
	bool _active;
	float _angularFrequency;
	float _phase;
	float _amplitude;
	float _t;
	float _result;
	
	public SineMod(){ 
		_active = false;
		_angularFrequency = _phase = _amplitude = _t = 0;
	}
	
	public float result{get {return _result;}}
	
	public void doWave(float pAmplitude, float pAngularFrequency, float pPhase)
	{
		// Time is not reset here, so calling doWave again without stop continues from the current
		// elapsed time.
		_active = true;
		_amplitude = pAmplitude;
		_angularFrequency = pAngularFrequency;
		_phase = pPhase;
	}
	
	public float applyWave(float pValue, float dt)
	{
		if(!_active)
		{
			return pValue;
		}
		
		_t += dt;

		_result = pValue + _amplitude * Mathf.Sin(_angularFrequency * _t + _phase);
		
		return _result;
	}
	
	public void stop()
	{
		_active = false;
		_t = 0;
	}
}
