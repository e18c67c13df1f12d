/*
 * Holds per-level progress as a scene singleton: stars, score, lock flag, try count and time sum.
 * Awake sets the save path and the level count, loads GameData from a binary file, then hands the
 * data to GUI_window_levels to build level buttons when one is assigned. Progress is written back
 * after each level result, after button refreshes and on quit.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GameDataManager : MonoBehaviour {

	private static GameDataManager instance;
	public GoogleAnalyticsV3 googleAnalytics;
	
	#region usedGameData
	public List<int> countStarsInLevel = new List<int>();
	public List<int> scoreInLevel = new List<int>();
	/// <summary>
	/// One flag per level, where true means locked. The first level starts false, and
	/// RefreshDataOnLoadLevelButton copies each value into isLevelLocked.
	/// </summary>
	private List<bool> unLockedLevel = new List<bool>();
	
	public List<int> levelTryCounter = new List<int>();
	public List<int> levelTimeSum = new List<int>();
	
	List<GameObject> listOfLevelsButtonsGo;
	#endregion
	
	public GUI_window_levels guiLevel;
	
	/// <summary>
	/// -1 means the count is read from PlayerPrefs. Any other inspector value is written to
	/// PlayerPrefs in Start.
	/// </summary>
	public int countLevels = -1;
	
	public int totalScore;	
	
	public static GameDataManager Instance {
		// Creates a holder object when no instance exists. Awake on the new component then sets
		// instance as well.
		get {
			if (instance == null) {
				instance = new GameObject ("GameDataManager").AddComponent<GameDataManager> ();
			}

			return instance;
		}
	}
	
	private void Start()
	{
		if (countLevels == -1)
			countLevels = PlayerPrefs.GetInt("countLevel");
		else
			PlayerPrefs.SetInt ("countLevel", countLevels);
	}
	
	private string filepath;

	void Awake ()
	{
		// Awake sets the save path and reads a count of -1 from prefs before loading; with no file,
		// one entry per level is created with only the first unlocked.
		filepath = Application.persistentDataPath + "/GameData.dat";
		instance = this;
		if (countLevels == -1)
			countLevels = PlayerPrefs.GetInt("countLevel");
		listOfLevelsButtonsGo = new List<GameObject>();
		LoadGameData ();
		Init ();
	}

	void Init ()
	{
		GameData data = new GameData (countStarsInLevel, scoreInLevel, unLockedLevel, levelTryCounter, levelTimeSum);
		
		if (guiLevel != null) {		
			listOfLevelsButtonsGo = guiLevel.CreateLevelsButton (countLevels, data);
			RefreshDataOnLoadLevelButton ();
		}
		
	}
	
	/// <summary>
	/// Clearing every flag unlocks all levels, then the buttons are refreshed and the data saved.
	/// </summary>
	public void UnlockAllLevels () {
		for (int i = 0; i < countLevels; i++)
			unLockedLevel [i] = false;
		
		RefreshDataOnLoadLevelButton ();
	}

	public void SetDataToLevel (int level, int countStars, int score) {
		// level is 1-based. Finishing level 3 writes stars and score at index 2 and unlocks index
		// 3. For the last level the next index does not exist, and the exception is ignored.
		countStarsInLevel [level - 1] = countStars;
		scoreInLevel [level - 1] = score;
		try	{
			unLockedLevel [level] = false;
		} catch {
		}
		
		SaveGameData ();
	}
	

	void RefreshDataOnLoadLevelButton ()
	{

		// Level buttons are refreshed only in scene 0; other scenes just save.
		if (Application.loadedLevel == 0) {
			for (int i = 0; i < countLevels; i++) {
				var levelButton = listOfLevelsButtonsGo [i].GetComponent<SelectLevelButton>();
				levelButton.isLevelLocked = unLockedLevel[i];
				levelButton.LevelStars = countStarsInLevel[i];
			}
		}

		SaveGameData ();
	}

	public void SaveGameData ()
	{
		GameData data = new GameData (countStarsInLevel, scoreInLevel, unLockedLevel, levelTryCounter, levelTimeSum);
		BinarySaver.Save (data, filepath);
	}

	void LoadGameData ()
	{
		GameData data = new GameData ();
		if (File.Exists (filepath)) {
			data = (GameData)BinarySaver.Load (filepath);
		} else {
			// Without a save file, entries are built for countLevels levels. A loaded file brings
			// its own list lengths instead.
			for (int i = 0; i < countLevels; i++) {
				data.countStarsInLevel.Add (0);
				data.scoreInLevel.Add (0);
				data.unLockedLevel.Add (true);
				
				data.levelTryCounter.Add(0);
				data.levelTimeSum.Add(0);
			}
			data.unLockedLevel[0] = false;
		}

		unLockedLevel = data.unLockedLevel;
		countStarsInLevel = data.countStarsInLevel;
		scoreInLevel = data.scoreInLevel;
		
		levelTryCounter = data.levelTryCounter; 
		levelTimeSum = data.levelTimeSum;
		
		// totalScore sums the first countLevels scores only here, at load time, so later
		// SetDataToLevel calls do not change it.
		totalScore = 0;
		for (int i = 0; i < countLevels; i++)
			totalScore += scoreInLevel[i];
	}

	private void OnApplicationQuit ()
	{
		SaveGameData ();
	}
}
