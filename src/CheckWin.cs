/*
 * Keeps count of rescued and dead Limpich objects, shows them on two UILabel counters and decides
 * whether the level is won or lost. Awake subscribes to four NotificationCenter messages and
 * starts a check that repeats every second. Teleport and death messages also run that check
 * straight away. The level ends when no objects tagged Limpich, Wall or Dead remain and the
 * spawner has nothing left to spawn, or when TimeIsOver arrives. Either ending pauses time, plays
 * a sound, shows the end window, logs analytics and posts a notification; with nobody rescued the
 * ending is a loss.
 */
using UnityEngine;

public class CheckWin : MonoBehaviour {
	
	public UILabel counterTeleportedLimpich;
    public UILabel counterDeadLimpich;
	
	public GameObject Win_Form;
	
	public GUI_window_loading loadingWindow;
	public UIRoot uiRoot;
	private int _countRescuedLimpich;
    private int _countDeadLimpich;
    private int _countLimpichOnScene;
	
	private LimpSoundController musicController;
	
	private GoogleAnalyticsV3 googleAnalytics;
	
	// Use this for initialization
	void Awake ()
	{
		// Each notification name matches one of the private handlers below: LimpichIsTeleport,
		// LimpichDead, LimpichSpawn and TimeIsOver.
		NotificationCenter.DefaultCenter.AddObserver (this, "LimpichIsTeleport");
        NotificationCenter.DefaultCenter.AddObserver (this, "LimpichDead");
		NotificationCenter.DefaultCenter.AddObserver (this, "LimpichSpawn");
        NotificationCenter.DefaultCenter.AddObserver (this, "TimeIsOver");

        // With no map loaded the total stays 0, so the label reads "0/0" until CheckPlayerWin
        // refreshes it.
        int limpichCount = 0;
        if (LoadTilemaps.Instance.Map != null)
            limpichCount = LoadTilemaps.Instance.Map.levelProperty.limpichInLevel;

        counterTeleportedLimpich.text = _countRescuedLimpich.ToString() + "/" + limpichCount; 
        counterDeadLimpich.text = _countDeadLimpich.ToString();
		
		musicController = GameObject.Find("LSoundManager").GetComponent<LimpSoundController>();
		
        // The first check runs after 5 seconds and then once a second, until Win cancels it.
        InvokeRepeating("CheckPlayerWin", 5f, 1f);
		
		googleAnalytics = GoogleAnalyticsV3.getInstance();
	}
	
	private void CheckPlayerWin()
	{
		if (LoadTilemaps.Instance.isLevelLoaded) {
            int limpichCount = 0;
            if (LoadTilemaps.Instance.Map != null)
                limpichCount = LoadTilemaps.Instance.Map.levelProperty.limpichInLevel;

            counterTeleportedLimpich.text = _countRescuedLimpich.ToString() + "/" + limpichCount; 
			
			// Win!!!!
			if (!HaveSceenLimpiches() && Spawner.Instance.GetRemainSpawnObject == 0) {
				Win();
			}
		}
	}
	
	private void Win()
	{
		// An ending with zero rescued, whether everyone died or time ran out, is handled as a
		// loss.
		if (_countRescuedLimpich == 0) {
			Lose();
			return;
		}
		
		// A timeScale of 0 pauses scaled time and physics while the end window is shown.
		Time.timeScale = 0;
		
		musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_WIN);
		
		showWindow();
	 
		CancelInvoke("CheckPlayerWin");
        if (googleAnalytics != null) {
            // Elapsed time is sent in seconds: 2 minutes 15 seconds gives 2 * 60 + 15 = 135.
            googleAnalytics.LogEvent("Level","Win", "level_" + LoadTilemaps.Instance._numberLoadLevel,Timer.Instance._minute * 60 + Timer.Instance._second);
            googleAnalytics.LogTiming("Win",1,"WinCnt","level_" + LoadTilemaps.Instance._numberLoadLevel);
            googleAnalytics.LogTiming("Win",Timer.Instance._minute * 60 + Timer.Instance._second,"WinTime","level_" + LoadTilemaps.Instance._numberLoadLevel);
            googleAnalytics.DispatchHits();
        }
        else {
            Debug.Log("googleAnalytics = null ");
        }
		
		// Observers of "PlayerWin" receive the rescued count as data, while "PlayerLoose" at the
		// end of Lose carries nothing.
		NotificationCenter.DefaultCenter.PostNotification (this, "PlayerWin", _countRescuedLimpich);
	}
	
	private void Lose()
	{
		Time.timeScale = 0;
		
		musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_LOOS);
		
		showWindow();
		
        if (googleAnalytics != null)
        {
            googleAnalytics.LogEvent(
                "Level",
                "Lose",
                "level_" + LoadTilemaps.Instance._numberLoadLevel,
                Timer.Instance._minute * 60 + Timer.Instance._second);
            // Loss timings are logged under the same "Win" category as wins and are told apart by
            // the names LoseCnt and LoseTime.
            googleAnalytics.LogTiming("Win", 1, "LoseCnt", "level_" + LoadTilemaps.Instance._numberLoadLevel);
            googleAnalytics.LogTiming("Win", Timer.Instance._minute * 60 + Timer.Instance._second, "LoseTime", "level_" + LoadTilemaps.Instance._numberLoadLevel);
            googleAnalytics.DispatchHits();
        }
        else
        {
            Debug.Log("googleAnalytics = null ");
        }
		
		NotificationCenter.DefaultCenter.PostNotification (this, "PlayerLoose");
	}

    private void showWindow() {
        // endLevel runs before the window appears, and createBanner runs after it.
        AdvController.Instance.endLevel();

        Win_Form.SetActive(true);

        AdvController.Instance.createBanner();
    }
    
	private bool HaveSceenLimpiches()
	{
		// Objects tagged Wall or Dead count as well as Limpich, so any one of them still in the
		// scene keeps the level from ending.
		GameObject[] limpiches = GameObject.FindGameObjectsWithTag("Limpich");
		GameObject[] walls = GameObject.FindGameObjectsWithTag("Wall");
		GameObject[] deaded = GameObject.FindGameObjectsWithTag("Dead");
		
		if (limpiches.Length == 0 && walls.Length == 0 && deaded.Length == 0)
		{ 
			return false;
		}
		else
		{
			return true;
		}
	}
	
	// ======================= Notification render() ==============================
	
	private void LimpichSpawn()
	{
		_countLimpichOnScene++;
	}
	private void LimpichIsTeleport()
	{
		AddTeleportLimpiches(1);
		// Checking at once ends the level on the last rescue instead of at the next repeating
		// tick; LimpichDead does the same for deaths.
		CheckPlayerWin();
	}
    private void TimeIsOver()
    {
        // This goes through Win, so a timeout with nobody rescued still ends as a loss.
        Win();
    }
    private void LimpichDead()
    {
        _countDeadLimpich++;
        counterDeadLimpich.text = _countDeadLimpich.ToString();
        CheckPlayerWin();
    }
	private void AddTeleportLimpiches(int count)
	{
		_countRescuedLimpich += count;
		counterTeleportedLimpich.text = _countRescuedLimpich.ToString() + "/" + LoadTilemaps.Instance.Map.levelProperty.limpichInLevel;
	}
}
