// Stand-in for the ads service: it prints what it is asked to show.
using UnityEngine;

public class AdvController
{
	static AdvController instance;

	public static AdvController Instance { get { return instance ?? (instance = new AdvController()); } }

	public void createBanner() { Debug.Log("Ads: banner requested"); }
	public void endLevel() { Debug.Log("Ads: end-of-level ad requested"); }
}
