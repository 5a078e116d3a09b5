using System;

/// <summary>
/// A named event with its payload; the payload is built from alternating key/value arguments.
/// </summary>
public class WMEvent
{
	public string type;
	public WMDictionary<string, object> data;

	public WMEvent(string pType, WMDictionary<string, object> pData)
	{
		type = pType;
		data = pData ?? new WMDictionary<string, object>();
	}

	public static WMEvent EventWithKeysAndObjects(string pType, params object[] pKeysAndValues)
	{
		return new WMEvent(pType, WMUtils.paramsToStringObjectDictionary(pKeysAndValues));
	}
}
