/*
 * Main menu. Start wires the three buttons, raises the persisted StartCount launch counter, opens
 * settings on the first run, sets the time scale to 1 and requests a banner ad. Each button pauses
 * all walker groups, hides this window and shows its target window. OnEnable and OnDisable switch
 * the GroupController on and off, so walker groups spawn only while this window is shown.
 */
using UnityEngine;
using System.Collections;

public class GUI_window_main : MonoBehaviour {
	public UIEventListener Button_start;
	public UIEventListener Button_settings;
	public UIEventListener Button_help;
	public GUI_window_help help;
	public GUI_window_settings settings;
	public GUI_window_levels levels;

	public UIInput Input_name;
	public TweenRotation Input_name_rotation;
	public TweenPosition Label_score_position;
	public GroupController groups;

	public UILabel scoreLabel;

	// Use this for initialization
	void Start () {

		Button_help.onClick += OnHelpClick;
		Button_settings.onClick += OnSettingsClick;
		Button_start.onClick += OnStartClick;

		// StartCount counts menu starts, e.g. the first launch stores 1; the level and settings
		// windows hide their tutorials once it exceeds 8.
		if(!PlayerPrefs.HasKey("StartCount")){
			PlayerPrefs.SetInt("StartCount",0);
			PlayerPrefs.Save();
		}
		int StartCount = PlayerPrefs.GetInt("StartCount",0);
		StartCount ++;
		PlayerPrefs.SetInt("StartCount",StartCount);
		PlayerPrefs.Save();


		// "first" stays 0 until the settings window's Start writes 1, so settings opens
		// automatically until then.
		if(PlayerPrefs.GetInt("first",0)==0){
			OnSettingsClick(this.gameObject);
		}
		// Time scale 1 keeps WaitForSeconds and Time.deltaTime-based walker movement running at
		// normal speed.
		Time.timeScale = 1;

		AdvController.Instance.createBanner();

	}

	public void OnStartClick(GameObject sender){
		// Groups are paused on the way out; OnEnable resumes them through WaitAndResumeGroups.
		groups.ChangeStateToAll(true);
		this.gameObject.SetActive(false);
		levels.gameObject.SetActive(true);
	}

	private void OnHelpClick(GameObject sender){
		groups.ChangeStateToAll(true);
		this.gameObject.SetActive(false);
		help.gameObject.SetActive(true);

	}

	private void OnSettingsClick(GameObject sender){
		groups.ChangeStateToAll(true);
		this.gameObject.SetActive(false);
		settings.gameObject.SetActive(true);
	}



	public IEnumerator WaitAndGo(float seconds ){
		yield return new WaitForSeconds(seconds);
		Input_name_rotation.gameObject.SetActive(true);
		Label_score_position.gameObject.SetActive(true);
	}

	public IEnumerator WaitAndResumeGroups(float seconds ){
		yield return new WaitForSeconds(seconds);
		groups.ChangeStateToAll(false);
	}
	
	/// <summary>
	/// Resumes the walkers on the next frame through WaitAndResumeGroups(0) and replays the name and
	/// score intro animations.
	/// </summary>
	void OnEnable(){
		// This is paired with OnDisable, so GroupController's FixedUpdate spawning runs only while
		// this window is active.
		groups.enabled=true;
		StartCoroutine(WaitAndGo(1));
		Input_name_rotation.gameObject.SetActive(true);
		Input_name.GetComponent<Animator>().Play("GUI_Pname1");
		
		Label_score_position.gameObject.SetActive(true);
		Label_score_position.GetComponent<Animator>().Play("GUI_Score_Drop");
		Input_name.value = PlayerPrefs.GetString("name","Player Name");
		StartCoroutine(WaitAndResumeGroups(0));
		scoreLabel.text = ""+GameDataManager.Instance.totalScore;
	}
	void OnDisable(){
		// Any exception from hiding the animation objects is swallowed so the groups below are
		// still disabled.
		try{
			Input_name_rotation.gameObject.SetActive(false);
			Label_score_position.gameObject.SetActive(false);
		}catch{}
		if(groups!=null)
			groups.enabled=false;
	}
	
	public void Update () 
	{
		// Pressing Escape on the main screen quits the application.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Debug.Log("Back key main");
			Application.Quit();
		}
	}

}
