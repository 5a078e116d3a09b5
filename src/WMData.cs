/*
 * Keyed store of named float, int, bool, string and object values, one dictionary per type, so the
 * same name can hold a separate value in each type. A getter never fails on a missing name: it
 * first stores that type's default through the setter, so even a read can fire the mutation hook.
 * Every write goes through a setter that calls the virtual _onMutate after storing. Subclasses can
 * override that hook to react to changes, and the tween classes read and write floats only through
 * these methods.
 */
using System.Collections.Generic;

	public class WMData
	{	
		private Dictionary<string, float> _float;
		private Dictionary<string, int> _int;
		private Dictionary<string, bool> _bool;
		private Dictionary<string, string> _string;
		private Dictionary<string, object> _object;
		public WMData()
		{
			_float = new Dictionary<string, float>();
			_int = new Dictionary<string, int>();
			_bool = new Dictionary<string, bool>();
			_string = new Dictionary<string, string>();
			_object = new Dictionary<string, object>();
		}
		
		/// <summary>
		/// Drops all five dictionaries. Any later get or set throws NullReferenceException, and the
		/// properties return null.
		/// </summary>
		public void dispose()
		{
			_float = null;
			_int = null;
			_bool = null;
			_object = null;
			_string = null;
		}
		
		public Dictionary<string, float> floats
		{
			get{
				return _float;
			}
		}
		
		public Dictionary<string, int> ints
		{
			get{
				return _int;
			}
		}
		
		public Dictionary<string, bool> bools
		{
			get{
				return _bool;
			}
		}
		public Dictionary<string, string> strings
		{
			get{
				return _string;
			}
		}
		
		public Dictionary<string, object> objects
		{
			get{
				return _object;
			}
		}
		
		public float getFloat(string pId)
		{
			if (!_float.ContainsKey(pId)) setFloat(pId, 0f);
			return _float[pId];
		}
		public float setFloat(string pId, float pFloat)
		{
			_float[pId] = pFloat;
			_onMutate(pId);
			return pFloat;
		}
		/// <summary>
		/// Reads, then writes. A missing name counts as 0, so adding 2.5 to an unset name stores
		/// 2.5, while an existing 3 becomes 5.5.
		/// </summary>
		public float modifyFloat(string pId, float pFloat)
		{
			return setFloat(pId, getFloat(pId) + pFloat);
		}
		
		public int getInt(string pId)
		{
			if (!_int.ContainsKey(pId)) setInt(pId, 0);
			return _int[pId];
		}
		public int setInt(string pId, int pInt)
		{
			_int[pId] = pInt;
			_onMutate(pId);
			return pInt;
		}
		public int modifyInt(string pId, int pInt)
		{
			return setInt(pId, getInt(pId) + pInt);
		}
		
		public bool getBool(string pId)
		{
			if (!_bool.ContainsKey(pId)) setBool(pId, false);
			return _bool[pId];
		}
		public bool setBool(string pId, bool pBool)
		{
			_bool[pId] = pBool;
			_onMutate(pId);
			return pBool;
		}
		public bool toggleBool(string pId)
		{
			return setBool(pId, !getBool(pId));
		}
		
		public string getString(string pId)
		{
			if (!_string.ContainsKey(pId)) setString(pId, string.Empty);
			return _string[pId];
		}
		public string setString(string pId, string pString)
		{
			_string[pId] = pString;
			_onMutate(pId);
			return pString;
		}
		
		public object getObject(string pId)
		{
			if (!_object.ContainsKey(pId)) setObject(pId, null);
			return _object[pId];
		}
		public object setObject(string pId, object pObject)
		{
			_object[pId] = pObject;
			_onMutate(pId);
			return pObject;
		}
		
		/// <summary>
		/// Copies each entry of pData in through the setters, overwriting names already present and
		/// firing the hook once per entry. Names that pData lacks are kept.
		/// </summary>
		public void setToData(WMData pData)
		{
			foreach(string key in pData.floats.Keys) setFloat(key, pData.getFloat(key));
			foreach(string key in pData.ints.Keys) setInt(key, pData.getInt(key));
			foreach(string key in pData.bools.Keys) setBool(key, pData.getBool(key));
			foreach(string key in pData.strings.Keys) setString(key, pData.getString(key));
			foreach(string key in pData.objects.Keys) setObject(key, pData.getObject(key));
		}
		
		protected virtual void _onMutate(string pId)
		{}
	}
