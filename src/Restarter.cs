/*
 * On click, sends a Restart event with the current level label and number to Google Analytics when
 * an instance exists, then posts RestartLevel and reloads the level.
 */
using UnityEngine;

public class Restarter : MonoBehaviour {

    void OnClick() 
    {
		GoogleAnalyticsV3 googleAnalytics = GoogleAnalyticsV3.getInstance();
		if (googleAnalytics != null) {
			googleAnalytics.LogEvent("Level", "Restart", "level_" + LoadTilemaps.Instance._numberLoadLevel, LoadTilemaps.Instance.NumberLoadLevelInt);
			googleAnalytics.DispatchHits();
		} else {
			Debug.Log("googleAnalytics = null ");
		}

		NotificationCenter.DefaultCenter.PostNotification(this, "RestartLevel");
		SceneManager.Instance.ReloadLevel();
    }
	
}
