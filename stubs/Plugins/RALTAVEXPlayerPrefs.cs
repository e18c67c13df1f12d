// Stand-in for the second preferences helper: integers kept in PlayerPrefs.
using UnityEngine;

public static class RALTAVEXPlayerPrefs
{
	public static int GetInt(string key) { return PlayerPrefs.GetInt(key); }
	public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
}
