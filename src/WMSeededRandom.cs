/*
 * Deterministic generator: the same seed always replays the same sequence.
 */
using UnityEngine;



internal class WMSeededRandom
{
	private int _seed;
	
	public WMSeededRandom(int pSeed = 1)
	{
		_seed = pSeed;
	}
	
	public int seed
	{
		get{
			return _seed;
		}
		set{
			_seed = value;
		}
	}
	
	private int _randomInt()
	{
		// Modulo 0x7FFFFFFF, then a mask keeping the low 30 bits (0 to 1073741823), which _random
		// divides by to land in 0..1.
		seed = ((seed * 16807) % 0x7FFFFFFF);
		      
		return (seed & 0x3FFFFFFF);
	}
	
	private float _random()
	{
		return (float)(_randomInt() / 1073741823.0);
	}
	
	public float getRandomFloat(float pMin, float pMax)
	{
		// The width is pMax + 1 - pMin so that flooring can reach pMax; getRandomInt(0, 9) scales
		// by 10.
		return pMin + _random() * (pMax + 1 - pMin);
	}
	
	public int getRandomInt(int pMin, int pMax)
	{
		return Mathf.FloorToInt(getRandomFloat(pMin, pMax));
	}
	
	public string getRandomString(int pLen, string pChars = "")
	{
		if (pChars == string.Empty)
		{
			pChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
		}
		
		string s = string.Empty;
		for (int i = 0; i < pLen; ++i)
		{
			s += pChars[getRandomInt(0, pChars.Length - 1)];
		}		
		return s;
	}
	
}
