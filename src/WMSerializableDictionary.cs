using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// A Dictionary that BinaryFormatter can save and load (the save file holds the card lists in these).
/// </summary>
[Serializable]
public class WMSerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
	public WMSerializableDictionary() : base()
	{
	}

#pragma warning disable SYSLIB0051
	protected WMSerializableDictionary(SerializationInfo pInfo, StreamingContext pContext) : base(pInfo, pContext)
	{
	}
#pragma warning restore SYSLIB0051
}
