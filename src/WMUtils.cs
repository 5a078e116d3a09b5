using UnityEngine;
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Shared helpers: random ranges, key/value parameter lists, XML reading and colour conversion.
/// </summary>
public class WMUtils
{
	public delegate void EmptyDelegate();
	public delegate void ParamsDelegate(params object[] pParams);

	public const float HALF_PI = Mathf.PI * 0.5f;
	public const float PI2 = Mathf.PI * 2f;

	/// <summary>
	/// Both ends included, e.g. getRandom(0, 1) answers 0 or 1 (callers index with Length - 1).
	/// </summary>
	public static int getRandom(int pMin, int pMax)
	{
		return UnityEngine.Random.Range(pMin, pMax + 1);
	}

	public static float getRandom(float pMin, float pMax)
	{
		return UnityEngine.Random.Range(pMin, pMax);
	}

	/// <summary>
	/// Turns alternating key/value arguments into a dictionary, e.g. ("x", 1, "id", "a"). A single
	/// dictionary argument is copied, and a single other object (an anonymous object such as
	/// new { asset = "a", x = 1f }, as ScreenGameoverAllstar passes) gives its public properties.
	/// </summary>
	public static WMDictionary<string, object> paramsToStringObjectDictionary(params object[] pParams)
	{
		WMDictionary<string, object> dict = new WMDictionary<string, object>();
		if (pParams == null) return dict;
		if (pParams.Length == 1 && pParams[0] is IDictionary)
		{
			foreach (DictionaryEntry entry in (IDictionary)pParams[0]) dict[Convert.ToString(entry.Key)] = entry.Value;
		}
		else if (pParams.Length == 1 && pParams[0] != null && !(pParams[0] is string))
		{
			foreach (PropertyInfo prop in pParams[0].GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (prop.GetIndexParameters().Length == 0) dict[prop.Name] = prop.GetValue(pParams[0], null);
			}
		}
		else
		{
			// A trailing key without a value is ignored; a repeated key keeps the last value.
			for (int i = 0; i + 1 < pParams.Length; i += 2) dict[Convert.ToString(pParams[i])] = pParams[i + 1];
		}
		return dict;
	}

	public static XmlDocument createXml(string pXml)
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(pXml);
		return doc;
	}

	/// <summary>
	/// Reads one node into a new T through XmlSerializer, so T's [XmlRoot] must name the node and
	/// its [XmlAttribute] fields are filled from the attributes of the same name.
	/// </summary>
	public static T convertNode<T>(XmlNode pNode) where T : class
	{
		XmlSerializer serializer = new XmlSerializer(typeof(T));
		return serializer.Deserialize(new XmlNodeReader(pNode)) as T;
	}

	/// <summary>
	/// "RRGGBB" or "RRGGBBAA", with or without a leading '#'. Null or empty gives white.
	/// </summary>
	public static Color ConvertHexToColor(string pHex)
	{
		if (string.IsNullOrEmpty(pHex)) return Color.white;
		string hex = pHex.TrimStart('#');
		float r = int.Parse(hex.Substring(0, 2), NumberStyles.HexNumber) / 255f;
		float g = int.Parse(hex.Substring(2, 2), NumberStyles.HexNumber) / 255f;
		float b = int.Parse(hex.Substring(4, 2), NumberStyles.HexNumber) / 255f;
		float a = (hex.Length >= 8) ? int.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) / 255f : 1f;
		return new Color(r, g, b, a);
	}

	// Channels from 0 to 255.
	public static Color ConvertRGBToColor(int pR, int pG, int pB)
	{
		return new Color(pR / 255f, pG / 255f, pB / 255f);
	}

	/// <summary>
	/// Assets are not cached by the stand-in, so this only asks the runtime to collect garbage.
	/// </summary>
	public static void cleanResources()
	{
		GC.Collect();
	}
}
