/*
 * Level-select screen. CreateLevelsButton builds one button per level from one of four prefabs
 * chosen by level number and fills in each button's lock flag and star count from GameData. Start
 * and OnEnable grey out the unlock button once the "all_levels" preference is 0. The back button
 * or Escape returns to the main window, and the unlock button passes control to IABController.
 */
using UnityEngine;
using System.Collections.Generic;


public class GUI_window_levels : MonoBehaviour {


	public GameObject PrefabLevel;
	public GameObject PrefabLevel2;
	public GameObject PrefabLevel3;
	public GameObject PrefabLevel4;
	public Transform Conteiner;
	public UIGrid ConteinerGrid;
	public UIEventListener Button_back;
	public UIEventListener Button_unlock;
	public GUI_window_main back;
	public GUI_window_loading loadingWinObj;
	public GUI_window_intro intro;

	public UIGrid grid;
	public UIScrollView scroll;

	public List<GameObject> _levelsButton;


	/// <summary>
	/// count must not exceed the length of either GameData array; buttons are appended to
	/// _levelsButton, which is not cleared here.
	/// </summary>
	public List<GameObject> CreateLevelsButton(int count, GameData gameData ){


		for (int i = 0; i < count; i++) {
			// Indices are zero-based and level numbers one-based, so index 0 becomes level 1.
			_levelsButton.Add(CreateItem(i+1,gameData.unLockedLevel[i],gameData.countStarsInLevel[i]));

		}
		ConteinerGrid.repositionNow=true;
		return _levelsButton;
	}

	// Use this for initialization
	void Start () {

		Button_back.onClick += OnBackClick;
		Button_unlock.onClick += OnUnlockClick;
		ConteinerGrid.repositionNow=true;
		checkUnlockState();
		
		// StartCount is raised on each main-menu Start; once it passes 8, the tutorial overlay is
		// hidden.
		if(PlayerPrefs.GetInt("StartCount",0)>8){
			GameObject tutorialRoot = GameObject.Find("level_tutorial_root");
			if(tutorialRoot!=null){
				tutorialRoot.SetActive(false);
			}
			
		}

	}

	void OnEnable(){
		checkUnlockState();
	}


	public void checkUnlockState(){
		
		// The default of 1 leaves the unlock button enabled; the settings window writes 0 when
		// vibration is switched on.
		if(PlayerPrefs.GetInt("all_levels",1)==0){
			if(Button_unlock==null)
				return;

			if(Button_unlock.gameObject==null)
				return;
			UIImageButton unlockButton = Button_unlock.gameObject.GetComponent<UIImageButton>();
			
			if(unlockButton!=null){
				unlockButton.isEnabled=false;
			}
		}
	}

	GameObject CreateItem(int level,bool isLock, int countStars){
		GameObject tmp = null;
		// The prefab comes from the level range, e.g. level 10 uses PrefabLevel, 11 uses
		// PrefabLevel2, and 31 and above use PrefabLevel4.
		if(level <= 10){
			tmp = Instantiate(PrefabLevel) as GameObject;
		}else if(level <= 20){
			tmp = Instantiate(PrefabLevel2) as GameObject;
		}else if(level <= 30){
			tmp = Instantiate(PrefabLevel3) as GameObject;
		}else{
			tmp = Instantiate(PrefabLevel4) as GameObject;
		}
		// After parenting, local position and scale are reset so the new item starts at the
		// container origin at unit size before the grid lays it out.
		tmp.transform.parent = Conteiner;
		tmp.transform.localPosition = Vector3.zero;
		tmp.transform.localScale = Vector3.one;
	
		SelectLevelButton levelButton = tmp.GetComponent<SelectLevelButton>();
		levelButton.SetLevelNumber = level; 

		// Levels below 10 get a zero pad so names sort in order, e.g. level 7 becomes
		// Level_Button_07 and level 12 becomes Level_Button_12.
		if(level < 10)
			levelButton.name = string.Format("Level_Button_0{0}",level);
		else
			levelButton.name = string.Format("Level_Button_{0}",level);

		levelButton.isLevelLocked = isLock;
		levelButton.LevelStars = countStars;
		return tmp;
	}

	/// <summary>
	/// This relies on _levelsButton being in the order CreateLevelsButton built it, so button i
	/// maps to GameData index i.
	/// </summary>
	void UpDateButtonInfo(GameData gameData){
		for (int i = 0; i < _levelsButton.Count; i++) {
			SelectLevelButton levelButton = _levelsButton[i].GetComponent<SelectLevelButton>();
			levelButton.isLevelLocked = gameData.unLockedLevel[i];
			levelButton.LevelStars = gameData.countStarsInLevel[i];
		}

	}
	


	private void OnBackClick(GameObject sender){
		this.gameObject.SetActive(false);
	
		back.gameObject.SetActive(true);
		
	}

	void Update () 
	{
		// GetKeyDown fires once per press, so one Escape press gives one screen switch.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnBackClick(null);

		}
	}


	
	private void OnUnlockClick(GameObject sender){
		IABController.buyLevels(this);

	}
}
