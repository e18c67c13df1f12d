// Stand-in for the analytics service: it collects the events and timings it is given and prints them when dispatched.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	internal readonly List<string> hits = new List<string>();

	/// <summary>The active one in the scene, or null.</summary>
	public static GoogleAnalyticsV3 getInstance() { return FindObjectOfType<GoogleAnalyticsV3>(); }

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		hits.Add("event " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
	}

	public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
	{
		hits.Add("timing " + timingCategory + " / " + timingInterval + " / " + timingName + " / " + timingLabel);
	}

	public void DispatchHits()
	{
		foreach (string hit in hits) Debug.Log("Analytics: " + hit);
		hits.Clear();
	}
}
