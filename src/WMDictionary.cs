/*
 * Dictionary with typed readers. For a missing key they return 0, false, an empty string or null;
 * otherwise System.Convert converts the stored value and throws if it cannot.
 */
using System;
using System.Collections.Generic;

		public class WMDictionary<TKey, TValue> : Dictionary<TKey, TValue>
		{
			
			public float getFloat(TKey pKey)
			{
				if (!ContainsKey(pKey)) return 0f;
				return System.Convert.ToSingle(this[pKey]);
			}
			
			public bool getBool(TKey pKey)
			{
				if (!ContainsKey(pKey)) return false;
				return System.Convert.ToBoolean(this[pKey]);
			}
			
			public string getString(TKey pKey)
			{
				if (!ContainsKey(pKey)) return string.Empty;
				return System.Convert.ToString(this[pKey]);
			}
			
			public int getInt(TKey pKey)
			{
				if (!ContainsKey(pKey)) return 0;
				return System.Convert.ToInt32(this[pKey]);
			}
			
			
			/// <summary>
			/// Uses an as cast, so a stored value of another type yields null.
			/// </summary>
			public R getObject<R>(TKey pKey) where R:class
			{
				if (!ContainsKey(pKey)) return null;
				return this[pKey] as R;
			}
		}
