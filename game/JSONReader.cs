/*
 * Reads a flat JSON-like string into key and value strings with one regular expression, then
 * returns values by key as integers.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;
using UnityEngine;
using ValdeFen.GameBoost;

public class JSONReader
{
	Dictionary<string, string> _parsedObjects;

	public JSONReader(string pJSONString)
	{
		_parsedObjects = ReadObject(pJSONString);
	}

	Dictionary<string, string> ReadObject(string pJSONObjectString)
	{
		Dictionary<string, string> parsedObject = new Dictionary<string, string>();
		// Group 1 is the quoted key; the separator may be a colon or a comma; group 2 is a quoted
		// value, and group 3 is a bare token ending at whitespace, a comma or a brace.
		string pattern = @"\""([^\""]*)\""\s*(?::|,)\s*(?:\""([^\""]*)\""|([^\s,}]+))";
		Regex r = new Regex(pattern);
		string cleanedJSONString = pJSONObjectString.Trim("\r\n".ToCharArray());
		foreach (Match m in r.Matches (cleanedJSONString)) 
		{
			// Dictionary.Add throws if the same key appears twice.
			parsedObject.Add(m.Groups[1].Value, m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value);
		}
		return parsedObject;
	}

	public int GetInt(string pKey)
	{
		// A missing key throws KeyNotFoundException, and a non-numeric value makes Convert.ToInt32
		// throw.
		return Convert.ToInt32(_parsedObjects[pKey]);
	}

}
