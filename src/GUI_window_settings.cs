/*
 * Settings screen. Start wires the click handlers, loads the player name and the music, sound and
 * vibration toggles from PlayerPrefs, hooks name changes, and writes "first" so the main menu
 * stops opening settings. Each checkbox handler flips its stored 0/1 flag and applies it to the
 * menu music controller or to the NGUI sound volume. Switching vibration on also sets "cheat",
 * sets "all_levels" to 0 and unlocks every level through GameDataManager. Back and Escape hide the
 * ad window and return to the main window.
 */
using UnityEngine;

public class GUI_window_settings : MonoBehaviour
{

		public UIEventListener Button_back;
		public UIEventListener Button_reset;
		public UIEventListener Checkbox_music;
		public UIEventListener Adv_button;
		public UIEventListener Adv_Yes_button;
		public UIEventListener Adv_No_button;
		public UIToggle Toggle_music;
		
		public UIEventListener Checkbox_sound;
		public UIToggle Toggle_sound;
		public UIEventListener Checkbox_vibro;
		public UIToggle Toggle_vibro;

		private EventDelegate name_delegate;
		public UIInput Input_name;
		public GUI_window_main back;
		public LimpSoundController menuMusicController;
		public UISprite advWindowSprite;
		public UIAnchor centerAnchor;
		public UIAnchor bottomAnchor;

		void Start ()
		{
				// NGUI's EventDelegate binds to the method by its name string, so renaming
				// OnNameChange would stop name saving without a compile error.
				name_delegate = new EventDelegate (this, "OnNameChange");
				
				Button_back.onClick += OnBackClick;
				Button_reset.onClick += OnResetClick;
				Checkbox_music.onClick += OnMusicClick;
				Checkbox_sound.onClick += OnSoundClick;
				Checkbox_vibro.onClick += OnVibroClick;
				Adv_button.onClick += OnAdvClick;
				Adv_Yes_button.onClick+=OnAdvYesClick;
				Adv_No_button.onClick+=OnAdvNoClick;

				// The ad button is disabled only when "adv" is 0; the default of 1 keeps it
				// enabled.
				updateAdvState();
				
				Input_name.onChange.Add (name_delegate);
				
				Input_name.value = PlayerPrefs.GetString ("name", "Player Name");
				
				// Defaults differ: music and sound start on (1), vibration starts off (0).
				if (PlayerPrefs.GetInt ("music", 1) == 1) {
						Toggle_music.value = true;
				} else {
						Toggle_music.value = false;
				}
				
				if (PlayerPrefs.GetInt ("sound", 1) == 1) {
						Toggle_sound.value = true;
				} else {
						Toggle_sound.value = false;
				}
				if (PlayerPrefs.GetInt ("vibro", 0) == 1) {
						Toggle_vibro.value = true;
				} else {
						Toggle_vibro.value = false;
				}
				// While this flag is 0, the main window opens settings on its Start.
				PlayerPrefs.SetInt("first",1);
				
				// The tutorial overlay is hidden after more than eight menu starts, as in the
				// levels window.
				if(PlayerPrefs.GetInt("StartCount",0)>8){
			GameObject tutorialRoot = GameObject.Find("settings_tutorial_root");
			if(tutorialRoot!=null){
				tutorialRoot.SetActive(false);
			}
			
		}

		}

		public void updateAdvState(){
			if(PlayerPrefs.GetInt("adv",1)==0){
				UIImageButton advButton = Adv_button.gameObject.GetComponent<UIImageButton>();

				if(advButton!=null){
					advButton.isEnabled=false;
				}
			}
		}
		
		private void OnBackClick (GameObject sender)
		{
			
				hideAdvWindow ();
				this.gameObject.SetActive (false);
				back.gameObject.SetActive (true);
		
		}

		private void OnResetClick (GameObject sender)
		{
				Debug.Log ("reset click");
				// All three flags are reset to 1; unlike OnVibroClick, this does not touch "cheat"
				// or "all_levels".
				PlayerPrefs.SetInt ("music", 1);
				PlayerPrefs.SetInt ("sound", 1);
				PlayerPrefs.SetInt ("vibro", 1);		
				Toggle_music.value = true;
				Toggle_sound.value = true;
				NGUITools.soundVolume = 1;
				Toggle_vibro.value = true;
				menuMusicController.StartMenuMusic();					
		}

		private void OnMusicClick (GameObject sender)
		{
				
				// The state is read from PlayerPrefs rather than from the toggle, and the default
				// of 1 means the first click turns music off.
				if (PlayerPrefs.GetInt ("music", 1) == 1) {
						
				
			PlayerPrefs.SetInt ("music", 0);
						menuMusicController.StopMenuMusic();
						
				} else {
			
						
						PlayerPrefs.SetInt ("music", 1);
						menuMusicController.StartMenuMusic();
			
				}
		}

		private void OnSoundClick (GameObject sender)
		{
		
				
				if (PlayerPrefs.GetInt ("sound", 1) == 1) {
						
				PlayerPrefs.SetInt ("sound", 0);
						NGUITools.soundVolume = 0;
				} else {
						
				PlayerPrefs.SetInt ("sound", 1);
						NGUITools.soundVolume = 1;
				}
		
		}

		private void OnVibroClick (GameObject sender)
		{
				
				// The default of 0 means the first click turns vibration on.
				if (PlayerPrefs.GetInt ("vibro", 0) == 1) {
						
				PlayerPrefs.SetInt ("vibro", 0);
				} else {
						PlayerPrefs.SetInt ("vibro", 1);		
						// These writes happen only when switching on; switching off later leaves
						// cheat, all_levels and the unlocked levels as they are.
						PlayerPrefs.SetInt ("cheat",1);
						PlayerPrefs.SetInt ("all_levels",0);
						GameDataManager.Instance.UnlockAllLevels();
				}
		}

		/// <summary>
		/// This restores the centre and bottom anchors and hides the ad sprite, so the window
		/// returns to its normal layout.
		/// </summary>
		void hideAdvWindow ()
		{
				centerAnchor.gameObject.SetActive (true);
				bottomAnchor.gameObject.SetActive (true);
				advWindowSprite.gameObject.SetActive (false);
		}

		private void OnAdvClick (GameObject sender)
		{
			IABController.buyAdv(this);
		}

		private void OnAdvYesClick(GameObject sender){
				hideAdvWindow();
		}

		/// <summary>
		/// Both the Yes and No answers only close the ad window.
		/// </summary>
		private void OnAdvNoClick(GameObject sender){
				hideAdvWindow();
		}
		
		
		/// <summary>
		/// Saves the name after capping it at 9 characters, e.g. "ABCDEFGHIJK" is stored as
		/// "ABCDEFGHI". A null or empty value is stored as "Player Name".
		/// </summary>
		private void OnNameChange ()
		{
				Debug.Log ("name changed:" + Input_name.value);
				string tmp = string.Empty;
				if (Input_name.value != null) {
						tmp = Input_name.value;
				}
				if (tmp.Length > 9) {
						tmp = tmp.Substring (0, 9);
				}
				
				if (string.IsNullOrEmpty (tmp)) {
						tmp = "Player Name";
				}
				PlayerPrefs.SetString ("name", tmp);
		}
	
		void Update ()
		{
				// Escape behaves the same as the back button.
				if (Input.GetKeyDown (KeyCode.Escape)) {
						OnBackClick (null);
				}
		}
}
