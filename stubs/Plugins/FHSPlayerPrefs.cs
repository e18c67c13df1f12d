// Stand-in for the array-preferences helper: ints, bools (0/1) and arrays (comma-separated) kept in PlayerPrefs.
using System.Globalization;
using UnityEngine;

public static class FHSPlayerPrefs
{
	public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
	public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
	public static bool GetBool(string key) { return PlayerPrefs.GetInt(key, 0) != 0; }

	public static void SetIntArray(string key, int[] value)
	{
		string[] parts = new string[value.Length];
		for (int i = 0; i < value.Length; i++) parts[i] = value[i].ToString(CultureInfo.InvariantCulture);
		PlayerPrefs.SetString(key, string.Join(",", parts));
	}

	/// <summary>A missing key gives an empty array.</summary>
	public static int[] GetIntArray(string key)
	{
		string s = PlayerPrefs.GetString(key, string.Empty);
		if (s.Length == 0) return new int[0];
		string[] parts = s.Split(',');
		int[] result = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++) result[i] = int.Parse(parts[i], CultureInfo.InvariantCulture);
		return result;
	}

	public static void SetBoolArray(string key, bool[] value)
	{
		int[] ints = new int[value.Length];
		for (int i = 0; i < value.Length; i++) ints[i] = value[i] ? 1 : 0;
		SetIntArray(key, ints);
	}

	public static bool[] GetBoolArray(string key)
	{
		int[] ints = GetIntArray(key);
		bool[] result = new bool[ints.Length];
		for (int i = 0; i < ints.Length; i++) result[i] = ints[i] != 0;
		return result;
	}
}
