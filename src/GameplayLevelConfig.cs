/*
 * Stores one level's settings: fixed fields plus a parameter dictionary whose values are all
 * strings. The int and float setters format numbers as text, and the matching getters parse them
 * back.
 */
using GalraTix;
using System.Collections.Generic;

public class GameplayLevelConfig
{
	public int difficulty;

	public string nodeName = string.Empty;
	public string name = string.Empty;
	public string description = string.Empty;
	public string scene = string.Empty;

	private Dictionary<string, string> configParams = new Dictionary<string, string>();
	
	public GameplayLevelConfig()
	{
	}
	/// <summary>
	/// Returns every field and the parameter dictionary to the state a new instance has.
	/// </summary>
	public void ResetConfig()
	{
		nodeName = string.Empty;
		name = string.Empty;
		description = string.Empty;
		scene = string.Empty;
		difficulty = 0;
		configParams.Clear();
	}
	public bool HasParam(string key)
	{
		return configParams.ContainsKey(key);
	}
	/// <summary>
	/// Adds a new key or overwrites an existing one, so the last value set for a key wins.
	/// </summary>
	public void SetParam(string key, string value)
	{
		if (!configParams.ContainsKey(key))
			configParams.Add(key, value);
		else
			configParams[key] = value;
	}
	public void SetIntParam(string key, int value)
	{
		string strValue = string.Empty + value;
		if (!configParams.ContainsKey(key))
			configParams.Add(key, strValue);
		else
			configParams[key] = strValue;
	}
	public void SetFloatParam(string key, float value)
	{
		string strValue = string.Empty + value;
		if (!configParams.ContainsKey(key))
			configParams.Add(key, strValue);
		else
			configParams[key] = strValue;
	}
	public void RemoveParam(string key)
	{
		if (configParams.ContainsKey(key))
			configParams.Remove(key);
	}
	public string GetParam(string key)
	{
		if (configParams.ContainsKey(key))
			return configParams[key];
		return string.Empty;
	}
	/// <summary>
	/// A missing key returns -1, the same value as a stored -1. A stored value that is not an
	/// integer makes int.Parse throw.
	/// </summary>
	public int GetIntParam(string key)
	{
		if (configParams.ContainsKey(key))
			return int.Parse(configParams[key]);
		return -1;
	}
	public float GetFloatParam(string key)
	{
		if (configParams.ContainsKey(key))
			return float.Parse(configParams[key]);
		// As with integers, -1 stands for a missing key.
		return -1f;
	}
}
