/*
 * Builds scene 0, the menu, and scene 1, the level, by creating objects and filling the
 * components' public fields directly. Register hands both builders to EngineHost by index, and
 * Game.Boot calls it before loading scene 0. Small helpers make named children and the button and
 * checkbox shapes whose listeners the window scripts hold. The sound manager is filled by
 * reflection, and the level count comes from level files on disk. In the menu, the windows other
 * than main are hidden before GameDataManager is attached.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace GameHost
{
	/// <summary>
	/// The two scenes, built from the game's own components and wired through their public fields as
	/// the editor's inspector would: 0 is the menu, 1 the level.
	/// </summary>
	public static class Scenes
	{
		public static void Register()
		{
			EngineHost.RegisterScene(0, Menu);
			EngineHost.RegisterScene(1, Level);
		}

		public static int ShippedLevels
		{
			get
			{
				// The level*.xml files under the working directory are counted on every read. A
				// missing folder gives 0, and Menu then sets countLevels to 0.
				string dir = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources", "Levels");
				return Directory.Exists(dir) ? Directory.GetFiles(dir, "level*.xml").Length : 0;
			}
		}

		static GameObject Obj(string name, GameObject parent)
		{
			GameObject go = new GameObject(name);
			// A null parent leaves the object at the scene root.
			if (parent != null) go.transform.parent = parent.transform;
			return go;
		}

		static T Add<T>(string name, GameObject parent) where T : Component
		{
			return Obj(name, parent).AddComponent<T>();
		}

		static UILabel Label(string name, GameObject parent, string text)
		{
			UILabel label = Add<UILabel>(name, parent);
			label.text = text;
			return label;
		}

		/// <summary>
		/// The UIEventListener is returned because the window scripts keep listeners, not buttons,
		/// in their Button_ fields.
		/// </summary>
		static UIEventListener Button(string name, GameObject parent)
		{
			GameObject go = Obj(name, parent);
			go.AddComponent<UIButton>();
			return go.AddComponent<UIEventListener>();
		}

		static UIEventListener ImageButton(string name, GameObject parent)
		{
			GameObject go = Obj(name, parent);
			go.AddComponent<UIImageButton>();
			return go.AddComponent<UIEventListener>();
		}

		/// <summary>
		/// The listener comes back through the out parameter and the toggle through the return, so
		/// one call fills two of a window's fields, as the settings window's music, sound and vibro
		/// pairs show.
		/// </summary>
		static UIToggle Checkbox(string name, GameObject parent, out UIEventListener listener)
		{
			GameObject go = Obj(name, parent);
			listener = go.AddComponent<UIEventListener>();
			return go.AddComponent<UIToggle>();
		}

		/// <summary>The sound manager: an audio source and a named placeholder clip in each clip field.</summary>
		static LimpSoundController SoundManager()
		{
			GameObject go = Obj("LSoundManager", null);
			go.AddComponent<AudioSource>();
			LimpSoundController sound = go.AddComponent<LimpSoundController>();
			// Every public field of exactly type AudioClip gets a new clip named after the field;
			// fields of other types are left alone.
			foreach (FieldInfo f in typeof(LimpSoundController).GetFields())
				if (f.FieldType == typeof(AudioClip)) f.SetValue(sound, new AudioClip(f.Name));
			return sound;
		}

		static GameObject LevelButtonPrefab()
		{
			// The builder runs inside EngineHost.MakePrefab. The button's label starts at "0", and
			// its Stars sprite is a child.
			return EngineHost.MakePrefab(() =>
			{
				GameObject button = Obj("Level_Button", null);
				button.AddComponent<UIButton>();
				StartLevelButton start = button.AddComponent<StartLevelButton>();
				start.Text = Label("Label", button, "0");
				start.Listener = button.AddComponent<UIEventListener>();
				button.AddComponent<SelectLevelButton>().Stars = Add<UISprite>("Stars", button);
				return button;
			});
		}

		static void Menu()
		{
			// The analytics object is created first, so FindObjectOfType can find it when the data
			// manager is wired at the end.
			Add<GoogleAnalyticsV3>("GoogleAnalytics", null);
			GameObject dataManager = Obj("GameDataManager", null);
			GameObject camera = Obj("Camera", null);
			camera.tag = "MainCamera";
			Camera cam = camera.AddComponent<Camera>();
			LimpSoundController sound = SoundManager();

			// StartPoint is (-4, -2), and the finish child is placed at (4, -2); every group and
			// walkman uses it as CheckPoint.
			GroupController groups = Add<GroupController>("Groups", null);
			groups.StartPoint = new Vector3(-4, -2, 0);
			GameObject finish = Obj("Groups_finish", groups.gameObject);
			finish.transform.position = new Vector3(4, -2, 0);
			List<WalkmanGroup> list = new List<WalkmanGroup>();
			for (int g = 0; g < 3; g++)
			{
				WalkmanGroup group = Add<WalkmanGroup>("WalkmanGroup_" + g, groups.gameObject);
				group.StartPoint = groups.transform;
				group.CheckPoint = finish.transform;
				group.Walkmans = new WalkmanController[3];
				// Each group has three walkmen, 0.4 apart, at local x 0, -0.4 and -0.8, and each
				// group starts inactive, giving nine walkmen in three hidden groups.
				for (int w = 0; w < 3; w++)
				{
					WalkmanController walkman = Add<WalkmanController>("Walkman_" + w, group.gameObject);
					walkman.transform.localPosition = new Vector3(-0.4f * w, 0, 0);
					walkman.anim = walkman.gameObject.AddComponent<UISpriteAnimation>();
					walkman.CheckPoint = finish.transform;
					group.Walkmans[w] = walkman;
				}
				group.gameObject.SetActive(false);
				list.Add(group);
			}
			groups.WalkmanGroups = list.ToArray();

			Particle_manager particles = Add<Particle_manager>("Particle_manager", null);
			particles.particle = Obj("Particle", particles.gameObject);
			particles.system = particles.particle.AddComponent<ParticleSystem>();
			particles.cam = cam;

			GameObject root = Obj("UI Root", null);
			root.AddComponent<UIRoot>();
			GUI_window_main main = Add<GUI_window_main>("main", root);
			GUI_window_settings settings = Add<GUI_window_settings>("settings", root);
			GUI_window_help help = Add<GUI_window_help>("help", root);
			GUI_window_levels levels = Add<GUI_window_levels>("levels", root);
			GUI_window_intro intro = Add<GUI_window_intro>("intro", root);
			GUI_window_loading loading = Add<GUI_window_loading>("loading", root);

			main.Button_start = Button("Button_start", main.gameObject);
			main.Button_settings = Button("Button_settings", main.gameObject);
			main.Button_help = Button("Button_help", main.gameObject);
			main.help = help;
			main.settings = settings;
			main.levels = levels;
			main.groups = groups;
			// The name input is a child of the rotation tween, and both tweened objects also carry
			// an Animator.
			main.Input_name_rotation = Add<TweenRotation>("Name_rotation", main.gameObject);
			main.Input_name = Add<UIInput>("Player_name", main.Input_name_rotation.gameObject);
			main.Input_name.gameObject.AddComponent<Animator>();
			main.Label_score_position = Add<TweenPosition>("Score_position", main.gameObject);
			main.Label_score_position.gameObject.AddComponent<Animator>();
			main.scoreLabel = Label("Score", main.Label_score_position.gameObject, "0");

			GameObject center = Obj("Center", settings.gameObject);
			settings.centerAnchor = center.AddComponent<UIAnchor>();
			settings.Button_back = Button("Settings_back", center);
			settings.Button_reset = Button("Button_reset", center);
			settings.Toggle_music = Checkbox("Checkbox_music", center, out settings.Checkbox_music);
			settings.Toggle_sound = Checkbox("Checkbox_sound", center, out settings.Checkbox_sound);
			settings.Toggle_vibro = Checkbox("Checkbox_vibro", center, out settings.Checkbox_vibro);
			settings.Input_name = Add<UIInput>("Input_name", center);
			Obj("settings_tutorial_root", center);
			GameObject bottom = Obj("Bottom", settings.gameObject);
			settings.bottomAnchor = bottom.AddComponent<UIAnchor>();
			settings.Adv_button = ImageButton("Adv_button", bottom);
			settings.advWindowSprite = Add<UISprite>("Adv_window", settings.gameObject);
			settings.Adv_Yes_button = Button("Adv_Yes_button", settings.advWindowSprite.gameObject);
			settings.Adv_No_button = Button("Adv_No_button", settings.advWindowSprite.gameObject);
			// The advert window is hidden after its two buttons are placed in it.
			settings.advWindowSprite.gameObject.SetActive(false);
			settings.back = main;
			settings.menuMusicController = sound;

			help.Button_back = Button("Help_back", help.gameObject);
			help.back = main;

			levels.Button_back = Button("Levels_back", levels.gameObject);
			levels.Button_unlock = ImageButton("Button_unlock", levels.gameObject);
			levels.ConteinerGrid = Add<UIGrid>("Grid", levels.gameObject);
			levels.Conteiner = levels.ConteinerGrid.transform;
			levels.grid = levels.ConteinerGrid;
			levels.scroll = levels.ConteinerGrid.gameObject.AddComponent<UIScrollView>();
			// One prefab object serves all four level-button prefab fields.
			levels.PrefabLevel = levels.PrefabLevel2 = levels.PrefabLevel3 = levels.PrefabLevel4 = LevelButtonPrefab();
			levels._levelsButton = new List<GameObject>();
			levels.back = main;
			levels.loadingWinObj = loading;
			levels.intro = intro;
			Obj("level_tutorial_root", levels.gameObject);

			intro.levels = levels;
			loading.groups = groups;
			Obj("Loading_progressbar", Obj("Anchor_Center", loading.gameObject));

			// Only main stays active, so after boot the window list from show reads main.
			foreach (GameObject window in new[] { settings.gameObject, help.gameObject, levels.gameObject, intro.gameObject, loading.gameObject })
				window.SetActive(false);

			// The object was made at the start; only the component waits until the levels window
			// and the analytics object exist.
			GameDataManager data = dataManager.AddComponent<GameDataManager>();
			data.countLevels = ShippedLevels;
			data.guiLevel = levels;
			data.googleAnalytics = Object.FindObjectOfType<GoogleAnalyticsV3>();
		}

		/// <summary>
		/// Nine abilities. Level builds skill_0 to skill_8 in this order, each with an Ability of
		/// the matching type.
		/// </summary>
		static readonly AbilityType[] skills = {
			AbilityType.DigDown, AbilityType.Wall, AbilityType.Fly, AbilityType.DigForward, AbilityType.Build,
			AbilityType.Bomb, AbilityType.Run, AbilityType.Take, AbilityType.Push };

		static void Level()
		{
			Add<GoogleAnalyticsV3>("GoogleAnalytics", null);
			GameObject camera = Obj("Main Camera", null);
			camera.tag = "MainCamera";
			// The camera's x is three times the aspect ratio: at 3072 by 1920 that is 3 × 1.6 =
			// 4.8. Its y is -2.88 and its z is -10.
			camera.transform.position = new Vector3(3f * Screen.width / Screen.height, -2.88f, -10f);
			Camera cam = camera.AddComponent<Camera>();
			// An orthographic size of 3.2 means a view 6.4 units tall when the camera is
			// orthographic.
			cam.orthographicSize = 3.2f;
			camera.AddComponent<Rigidbody>();
			camera.AddComponent<SwapCamera>();
			camera.AddComponent<RepositionCamera>();
			camera.AddComponent<SobelCameraScript>();
			camera.AddComponent<CameraPPHelper>().cam = cam;
			SoundManager();
			Obj("Particles", null).AddComponent<ParticleSystem>();

			GameObject root = Obj("UI Root", null);
			UIRoot uiRoot = root.AddComponent<UIRoot>();
			for (int i = 0; i < skills.Length; i++)
			{
				// Each skill gets its own panel and a button holding an icon, a hidden selection
				// sprite and a count label that starts at "0".
				GameObject panel = Obj("skill_panel_" + i, root);
				panel.AddComponent<UIPanel>();
				GameObject skill = Obj("skill_" + i, panel);
				skill.AddComponent<UIButton>();
				skill.AddComponent<Animation>();
				Add<UISprite>("Icon", skill);
				Obj("SelectedSprite", skill).SetActive(false);
				Label("Label", skill, "0");
				skill.AddComponent<Ability>().myType = skills[i];
			}
			Label("Timer_Label", root, "");
			// CheckWin gets the rescued and dead counters as children, plus the hidden Win_Form
			// under the UI root, a name that the show command's window list looks for.
			CheckWin checkWin = Add<CheckWin>("CheckWin", root);
			checkWin.counterTeleportedLimpich = Label("Rescued", checkWin.gameObject, "0");
			checkWin.counterDeadLimpich = Label("Dead", checkWin.gameObject, "0");
			checkWin.Win_Form = Obj("Win_Form", root);
			checkWin.Win_Form.SetActive(false);
			checkWin.uiRoot = uiRoot;

			GameObject pausePanel = Obj("Pause_panel", root);
			pausePanel.SetActive(false);
			GameObject pause = Obj("Button_pause", root);
			pause.AddComponent<UIButton>();
			Add<UISprite>("Background", pause);
			// The pause button activates Pause_panel, which starts hidden. The pause and play
			// sprite names are the atlas names it is given.
			UIButtonActivate activate = pause.AddComponent<UIButtonActivate>();
			activate.target = pausePanel;
			activate.state = true;
			PauseButton pauseButton = pause.AddComponent<PauseButton>();
			pauseButton.pauseImgNameInAtlas = "pause";
			pauseButton.playImgNameInAtlas = "play";
			GameObject speed = Obj("Button_speed", root);
			speed.AddComponent<UIButton>();
			Add<UISprite>("Background", speed);
			Add<UISprite>("Fon", speed);
			speed.AddComponent<SpeedButton>();
			GameObject restart = Obj("Button_restart", root);
			restart.AddComponent<UIButton>();
			restart.AddComponent<Restarter>();
			Label("Rescued_total", root, "0").gameObject.AddComponent<LimpichRescuedCounter>();
			BuildInfo info = Label("BuildInfo", root, "").gameObject.AddComponent<BuildInfo>();
			// BuildInfo's label is the UILabel on its own object, and its build date is the fixed
			// text "host".
			info.label = info.GetComponent<UILabel>();
			info.BuildDate = "host";

			// The managers are added after the UI, so every UI object exists when they are
			// attached.
			Add<TimeScaleManager>("TimeScaleManager", null);
			Add<TutorialController>("TutorialController", null);
			Add<PlayerInputController>("InputController", null);
		}
	}
}
