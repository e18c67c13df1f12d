/*
 * Plays whole levels through a Session and checks the systems a player meets besides the
 * abilities: map building, spawning, walking, selection, winning and losing, the timer, pause and
 * speed, restart, tutorial arrows, camera, sound and the build label. Tests read the scene through
 * Session helpers and the sounds and objects EngineHost records, while Listener collects
 * NotificationCenter notifications in the order they arrive. Map cells are 0.64 apart, with
 * columns to the right and rows downward, and many placed coordinates below rely on that.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using GameHost;
using UnityEngine;
using Xunit;

/// <summary>
/// Scene 1: building a level, spawning, walking, choosing, winning and losing, the timer, pause and
/// speed, restart, tutorial, camera, sounds and the build label (J9-J12, J26-J33).
/// </summary>
public class LevelTests
{
	/// <summary>Records the notifications a test listens for.</summary>
	public class Listener : MonoBehaviour
	{
		/// <summary>
		/// Filled in arrival order, so a test can compare the whole list.
		/// </summary>
		public readonly List<string> Heard = new List<string>();
		/// <summary>
		/// Each method is named after the notification it handles; PlayerWin also records the
		/// notification's data.
		/// </summary>
		void PlayerWin(Notification n) { Heard.Add("PlayerWin " + n.data); }
		void PlayerLoose() { Heard.Add("PlayerLoose"); }
		void RestartLevel() { Heard.Add("RestartLevel"); }
	}

	static Listener Listen(params string[] names)
	{
		Listener l = new GameObject("Listener").AddComponent<Listener>();
		// Registers the listener for each named notification; with no names it hears nothing.
		foreach (string n in names) NotificationCenter.DefaultCenter.AddObserver(l, n);
		return l;
	}

	[Fact]
	public void LevelIsBuiltFromItsMapFile()
	{
		Session s = new Session();
		PlayerPrefs.SetInt("cheat", 1);
		s.StartLevel(1);
		Transform map = Session.Find("LavelMap").transform;
		Transform[] tiles = map.Cast<Transform>().ToArray();
		// The map object has 91 direct children.
		Assert.Equal(16 * 5 + 2 * 4 + 3, tiles.Length);
		// Cell (column, row) sits at (0.64 * column, -0.64 * row).
		Assert.Equal(new Vector3(0.64f * 13, -0.64f * 4, 0), LoadTilemaps.Instance.getLevelCell(13, 4).transform.position);
		Assert.Equal("Stone", LoadTilemaps.Instance.getLevelCell(13, 4).tag);
		Assert.Equal("Ground", LoadTilemaps.Instance.getLevelCell(0, 0).tag);
		Assert.Equal("Metal", LoadTilemaps.Instance.getLevelCell(3, 8).tag);
		Assert.Equal("Crystal", LoadTilemaps.Instance.getLevelCell(3, 9).tag);
		Assert.Equal(LayerMask.NameToLayer("Ground"), LoadTilemaps.Instance.getLevelCell(3, 9).layer);
		s.Do("wait 0.1");
		// After 0.1 s cell (0,1) has a polygon collider and cell (7,0) has none.
		Assert.Null(LoadTilemaps.Instance.getLevelCell(7, 0).GetComponent<PolygonCollider2D>());
		Assert.NotNull(LoadTilemaps.Instance.getLevelCell(0, 1).GetComponent<PolygonCollider2D>());

		Assert.Equal(new Vector3(1.28f, -1.28f, 0), Spawner.Instance.transform.position);
		Assert.Equal(3, Spawner.Instance.MaxCountInstance);
		Swith sw = Object.FindObjectOfType<Swith>();
		Assert.Equal(new Vector3(2.56f, -3.2f, 0), sw.transform.position);
		Door door = Object.FindObjectOfType<Door>();
		Assert.Equal("door_0", door.GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal(0, door.Id);
		Assert.Equal(33, Session.Get<Ability>("skill_0").Count);
		Assert.Equal(30, Session.Get<Ability>("skill_8").Count);
		// The timer shows minutes and seconds and has already ticked down to 2 : 59.
		Assert.Equal("2 : 59", Session.Text("Timer_Label"));
	}

	[Fact]
	public void AnotherMapBuildsFromItsOwnTilesetWhateverTheLevelIsNamed()
	{
		Session s = new Session();
		s.StartLevel(1);
		for (int gid = 177; gid <= 180; gid++)
		{
			string name = "sprite" + gid;
			// Prefabs for the four tile ids must exist under ground_1, the tileset the edited map
			// names.
			EngineHost.RegisterPrefab("Levels/ground_1/prefabs/" + name, () => new GameObject(name));
		}
		XmlDocument doc = new XmlDocument();
		// Only the tileset file name changes; the map is otherwise level 1's.
		doc.LoadXml(File.ReadAllText("Assets/Resources/Levels/level1.xml").Replace("ground_0.png", "ground_1.png"));
		// A non-numeric level name, under which the map must still build.
		LoadTilemaps.Instance._numberLoadLevel = "bonus";
		Assert.True(LoadTilemaps.Instance.CreateMap(new MapInfo(doc)));
		// Cell (0,0) of this map has no DestroyBlock.
		Assert.Null(LoadTilemaps.Instance.getLevelCell(0, 0).GetComponent<DestroyBlock>());
	}

	[Fact]
	public void SpawnerMakesAWalkerEveryFourSecondsThenGoes()
	{
		Session s = new Session();
		s.StartLevel(1);
		Spawner spawner = Spawner.Instance;
		// Cleared so the spawn sound below comes from the spawner.
		EngineHost.SoundsPlayed.Clear();
		s.Do("wait 3.8");
		Assert.Empty(Session.Walkers);
		// The first walker arrives between 3.8 and 4.2 s, the second about four seconds later.
		s.Do("wait 0.4");
		Assert.Equal(new[] { "Limpich_0" }, Session.Walkers.Select(w => w.name));
		Assert.Contains("sfxSpawn", EngineHost.SoundsPlayed);
		s.Do("wait 4");
		Assert.Equal(2, Session.Walkers.Length);
		s.Do("wait 4.1");
		Assert.NotNull(Session.Find("Limpich_2"));
		// After the third walker the spawner object is destroyed; Spawner.Instance still answers,
		// with none left to spawn.
		Assert.True(spawner == null);
		Assert.Equal(0, Spawner.Instance.GetRemainSpawnObject);
	}

	[Fact]
	public void WalkersFallWalkTurnAtWallsAndLeaveThroughTheExit()
	{
		Session s = new Session();
		s.StartLevel(1);
		LimpichController w = s.WaitFor("Limpich_0");
		// Spawns at the spawner's height, -1.28, and lands on the floor at -2.24 within a second.
		Assert.Equal(-1.28f, w.transform.position.y, 1);
		s.Do("wait 1");
		Assert.Equal(-2.24f, w.transform.position.y, 1);
		float x = w.transform.position.x;
		s.Do("wait 1");
		// About 1.03 a second of walking.
		Assert.Equal(x + 1.03f, w.transform.position.x, 1);
		s.WaitUntil(() => w.transform.localScale.x < 0, 12);
		// It turned at the wall, which starts at x 9.28.
		Assert.True(w.transform.position.x > 9f);

		// (6.3, -3.52) is at the exit.
		Session.Place(w, 6.3f, -3.52f);
		s.WaitUntil(() => w == null, 5);
		Assert.Equal("1/3", Session.Text("Rescued"));
		Assert.Equal("1", Session.Text("Rescued_total"));
	}

	[Fact]
	public void WalkersDieFromAHighFallOrLeavingTheMap()
	{
		Session s = new Session();
		s.StartLevel(3);
		LimpichController w = s.WaitFor("Limpich_0");
		s.WaitUntil(() => w._isDead, 8);
		// Level 3's first walker dies from its fall, with the plain isDead type.
		Assert.Equal("isDead", w.deadType);
		// The body stays where it lands, though the exit lies just ahead of it.
		float x = w.transform.position.x;
		Transform exit = GameObject.FindGameObjectWithTag("EndPoint").transform;
		// Shifts the exit's parent so the exit sits 0.6 ahead of the body.
		exit.parent.position += new Vector3(x + 0.6f - exit.position.x, 0, 0);
		s.Do("wait 1.5");
		Assert.InRange(w.transform.position.x, x - 0.2f, x + 0.2f);
		s.WaitUntil(() => Session.Text("Dead") == "1", 3);
		Assert.Equal("0/5", Session.Text("Rescued"));

		LimpichController next = s.WaitFor("Limpich_1");
		// x -1 is left of column 0, off the map.
		Session.Place(next, -1f, -0.5f);
		s.Do("wait 0.1");
		Assert.True(next._isDead);
		// A walker off the map dies at once and is hidden.
		Assert.False(next.renderer.enabled);
	}

	[Fact]
	public void ChoosingAWalkerAndASkillInEitherOrderAppliesItOnce()
	{
		Session s = new Session();
		s.StartLevel(1);
		LimpichController w = s.WaitFor("Limpich_0");
		s.Do("wait 0.5", "tap Limpich_0");
		Assert.True(w.transform.Find("selectSprite").gameObject.activeSelf);
		// Tapping an empty point clears the selection.
		s.Do("tap 8 -5");
		Assert.False(w.transform.Find("selectSprite").gameObject.activeSelf);

		s.Do("click skill_0");
		Assert.Equal(AbilityType.DigDown, AbilityManager.Instance.ActiveAbility);
		Assert.True(Session.Find("skill_0").transform.Find("SelectedSprite").gameObject.activeSelf);
		// A second click on the same skill clears it again.
		s.Do("click skill_0");
		Assert.Equal(AbilityType.NULL, AbilityManager.Instance.ActiveAbility);
		Assert.False(Session.Find("skill_0").transform.Find("SelectedSprite").gameObject.activeSelf);

		// Skill first and walker second works too; one use is spent and the label shows the new
		// count.
		s.Do("click skill_0", "tap Limpich_0");
		Assert.Equal(AbilityType.DigDown, w._whotToDo);
		Assert.Equal(2, Session.Get<Ability>("skill_0").Count);
		Assert.Equal("2", Session.Find("skill_0").transform.Find("Label").GetComponent<UILabel>().text);
	}

	[Fact]
	public void ASkillAtZeroIsDisabledAndDroppedAndAReturnedAbilityCountsAgain()
	{
		Session s = new Session();
		s.StartLevel(1);
		Ability dig = Session.Get<Ability>("skill_0");
		LimpichController w = s.WaitFor("Limpich_0");
		s.Do("set skill_0 Ability.Count 1", "click skill_0", "tap Limpich_0");
		Assert.Equal(0, dig.Count);
		// At zero the button is disabled and the chosen skill dropped, and another click chooses
		// nothing.
		Assert.False(dig.GetComponent<UIButton>().isEnabled);
		Assert.Equal(AbilityType.NULL, AbilityManager.Instance.ActiveAbility);
		s.Do("click skill_0");
		Assert.Equal(AbilityType.NULL, AbilityManager.Instance.ActiveAbility);

		LimpichController other = s.WaitFor("Limpich_1");
		// Puts the other walker at x 8.9, close to the wall at 9.28.
		Session.Place(other, 8.9f, -2.24f);
		s.Do("wait 0.2");
		dig.Count = 1;
		s.Do("tap Limpich_1", "click skill_0", "wait 0.5");
		// The skill does not stay on this walker and its use comes back: the count is 1 again and
		// the button enabled.
		Assert.Equal(AbilityType.NULL, other._whotToDo);
		Assert.Equal(1, dig.Count);
		Assert.True(dig.GetComponent<UIButton>().isEnabled);
	}

	[Fact]
	public void WinningStopsTimeShowsTheFormAndReports()
	{
		Session s = new Session();
		s.StartLevel(1);
		Listener l = Listen("PlayerWin");
		s.WaitFor("Limpich_0");
		s.Do("wait 0.5", "tap Limpich_0", "click skill_0");
		s.WaitUntil(() => Session.Find("Win_Form") != null, 40);
		// Winning sets timeScale to 0.
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("sfxWIN", EngineHost.SoundsPlayed);
		Assert.Equal("3/3", Session.Text("Rescued"));
		// PlayerWin carries 3, matching the 3/3 rescued.
		Assert.Equal(new[] { "PlayerWin 3" }, l.Heard);
		Assert.Contains(s.Log, line => line.StartsWith("Analytics: event Level / Win / level_1"));
		Assert.Contains("Ads: end-of-level ad requested", s.Log);
	}

	[Fact]
	public void LosingWhenNobodyIsRescued()
	{
		Session s = new Session();
		s.StartLevel(3);
		Listener l = Listen("PlayerWin", "PlayerLoose");
		s.WaitUntil(() => Session.Find("Win_Form") != null, 40);
		// Only PlayerLoose is sent, though the same Win_Form is shown.
		Assert.Equal(new[] { "PlayerLoose" }, l.Heard);
		Assert.Contains("sfxLOOS", EngineHost.SoundsPlayed);
		Assert.Equal("5", Session.Text("Dead"));
		Assert.Contains(s.Log, line => line.StartsWith("Analytics: event Level / Lose / level_3"));
	}

	[Fact]
	public void TimerCountsDownAndEndsTheLevelAtZero()
	{
		Session s = new Session();
		s.StartLevel(1);
		s.Do("wait 1.05");
		Assert.Equal("2 : 58", Session.Text("Timer_Label"));
		// Sets the timer to 0 minutes 12 seconds, so one second later it reads 0 : 11.
		Timer.Instance.SetTime(0, 12);
		s.Do("wait 1.05");
		Assert.Equal("0 : 11", Session.Text("Timer_Label"));
		s.Do("click Button_pause", "wait 2");
		// While paused the timer does not move.
		Assert.Equal("0 : 11", Session.Text("Timer_Label"));
		s.Do("click Button_pause", "wait 11.5");
		// 11.5 more seconds run it to 0 : 00, which ends the level as a loss.
		Assert.Equal("0 : 00", Session.Text("Timer_Label"));
		Assert.NotNull(Session.Find("Win_Form"));
		Assert.Contains("sfxLOOS", EngineHost.SoundsPlayed);
	}

	[Fact]
	public void PauseStopsTimeAndSpeedDoublesIt()
	{
		Session s = new Session();
		s.StartLevel(1);
		UISprite pauseSprite = Session.Find("Button_pause").transform.Find("Background").GetComponent<UISprite>();
		Assert.Equal("pause", pauseSprite.spriteName);
		s.Do("click Button_speed");
		// Speed doubles timeScale; pausing sets it to 0 and resuming brings back 2, not 1.
		Assert.Equal(2f, Time.timeScale);
		s.Do("click Button_pause");
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("play", pauseSprite.spriteName);
		Assert.NotNull(Session.Find("Pause_panel"));
		float t = Time.time;
		s.Do("wait 1");
		// With timeScale 0, Time.time stands still.
		Assert.Equal(t, Time.time);
		s.Do("click Button_pause");
		Assert.Equal(2f, Time.timeScale);
		Assert.Null(Session.Find("Pause_panel"));
		s.Do("click Button_speed");
		Assert.Equal(1f, Time.timeScale);

		// Escape pauses too; a second Escape together with pause true leaves the game paused.
		s.Do("key Escape");
		Assert.Equal(0f, Time.timeScale);
		Assert.NotNull(Session.Find("Pause_panel"));
		s.Do("key Escape", "pause true");
		Assert.Equal(0f, Time.timeScale);
		Assert.NotNull(Session.Find("Pause_panel"));
	}

	[Fact]
	public void RestartBuildsTheSameLevelAgain()
	{
		Session s = new Session();
		s.StartLevel(2);
		Listener l = Listen("RestartLevel");
		s.WaitFor("Limpich_0");
		s.Do("click Button_restart", "wait 0.1");
		Assert.Equal(new[] { "RestartLevel" }, l.Heard);
		Assert.Contains(s.Log, line => line.StartsWith("Analytics: event Level / Restart / level_2"));
		// Restart clears the walkers and rebuilds level 2 with a single door, and spawning starts
		// again.
		Assert.Empty(Session.Walkers);
		Assert.Equal("2", LoadTilemaps.Instance.NumberLoadLevel);
		Assert.Single(EngineHost.SceneObjects, o => o.GetComponent<Door>() != null);
		s.WaitFor("Limpich_0");
	}

	/// <summary>
	/// Returns the child of target that holds a tutorial arrow, or null; only direct children are
	/// searched for a holder.
	/// </summary>
	static GameObject ArrowOn(GameObject target)
	{
		foreach (Transform holder in target.transform)
			if (holder.Find("tutorial_arrow2(Clone)") != null) return holder.gameObject;
		return null;
	}

	[Fact]
	public void TutorialPointsAtAWalkerThenTheSkillAndKeepsItsProgress()
	{
		Session s = new Session();
		s.StartLevel(1);
		LimpichController w = s.WaitFor("Limpich_0");
		s.Do("wait 0.1");
		Assert.NotNull(ArrowOn(w.gameObject));
		s.Do("tap Limpich_0", "wait 0.1");
		Assert.NotNull(ArrowOn(Session.Find("skill_0")));
		Assert.Null(ArrowOn(w.gameObject));
		s.Do("click skill_0", "wait 0.1");
		Assert.Null(ArrowOn(Session.Find("skill_0")));
		// T_0_0 records tutorial progress; after the first step it is 1.
		Assert.Equal(1, PlayerPrefs.GetInt("T_0_0"));

		// With progress at 4, kept across a relaunch, the tutorial puts no arrow on the walker.
		PlayerPrefs.SetInt("T_0_0", 4);
		s.Relaunch();
		Assert.Equal(4, PlayerPrefs.GetInt("T_0_0"));
		s.StartLevel(1);
		w = s.WaitFor("Limpich_0");
		s.Do("wait 0.1");
		Assert.Null(ArrowOn(w.gameObject));
	}

	[Fact]
	public void TutorialArrowLeavesADeadWalkerForALiveOne()
	{
		Session s = new Session();
		s.StartLevel(1);
		LimpichController w = s.WaitFor("Limpich_0");
		s.Do("wait 3.5");
		// Sends the first walker off the map, where it dies.
		Session.Place(w, -1f, -0.5f);
		LimpichController next = s.WaitFor("Limpich_1");
		s.Do("wait 0.1");
		// The dead walker still exists, yet the arrow has moved to the live one.
		Assert.NotNull(w);
		Assert.NotNull(ArrowOn(next.gameObject));
		s.Do("tap Limpich_1", "wait 0.1");
		Assert.NotNull(ArrowOn(Session.Find("skill_0")));
	}

	[Fact]
	public void SecondTutorialWaitsForTheBlockerSkillFirst()
	{
		Session s = new Session();
		s.StartLevel(2);
		s.Do("wait 0.1");
		// Level 2's tutorial first points at the blocker skill, before any walker appears.
		Assert.NotNull(ArrowOn(Session.Find("skill_1")));
		s.Do("click skill_1", "wait 0.1");
		Assert.Null(ArrowOn(Session.Find("skill_1")));
		LimpichController w = s.WaitFor("Limpich_0");
		s.Do("wait 0.1");
		Assert.NotNull(ArrowOn(w.gameObject));
	}

	[Fact]
	public void CameraDragsAndFlingsWithinTheMapAndFollowsTheScreen()
	{
		Session s = new Session();
		s.StartLevel(3);
		Transform cam = Camera.main.transform;
		// The camera starts at x 4.8, its left limit, and stays at y -2.88.
		Assert.Equal(4.8f, cam.position.x, 2);
		// Dragging left moves the camera right.
		s.Do("drag 10 -3 8 -3");
		float x = cam.position.x;
		Assert.True(x > 6f && x < 9.92f);
		Assert.Equal(-2.88f, cam.position.y, 2);
		// A long drag right and its fling stop at the left limit 4.8; a long diagonal drag left
		// stops at the right limit 9.92 without moving y.
		s.Do("drag 2 -3 12 -3", "wait 1");
		Assert.Equal(4.8f, cam.position.x, 2);
		s.Do("drag 12 -1 2 -5", "wait 1");
		Assert.Equal(9.92f, cam.position.x, 2);
		Assert.Equal(-2.88f, cam.position.y, 2);

		EngineHost.SetScreen(3072, 1200, 320);
		s.Do("wait 0.1");
		// After a screen change the camera resizes to orthographic size 2.
		Assert.Equal(2f, Camera.main.orthographicSize, 3);
		int frame = Engine.frame;
		// The camera drew an image in the current frame.
		Assert.Equal(frame, Camera.main.lastImage.frame);
	}

	[Fact]
	public void CameraMovesRightWhenTheSpawnerIsOffScreen()
	{
		Session s = new Session();
		s.StartLevel(3);
		Spawner.Instance.transform.position = new Vector3(14, -1, 0);
		Camera.main.gameObject.AddComponent<RepositionCamera>();
		s.Do("wait 0.1");
		// The camera moves right until the spawner is in view: 14 - 9.92 + 4.8 + 0.32 = 9.2.
		Assert.Equal(14f - 9.92f + 4.8f + 0.32f, Camera.main.transform.position.x, 2);
		// z stays at -10.
		Assert.Equal(-10f, Camera.main.transform.position.z);
	}

	[Fact]
	public void LevelMusicAndZoneEffectsAreSilentWhenSoundIsOff()
	{
		Session s = new Session();
		s.StartLevel(1);
		Assert.Contains("musicLevel0", EngineHost.SoundsPlayed);
		LimpSoundController sound = Session.Get<LimpSoundController>("LSoundManager");
		EngineHost.SoundsPlayed.Clear();
		sound.playSfx(LimpSoundController.SFX_SOUND.SFX_BELKA_SHOOT);
		LoadTilemaps.Instance.zoneNum = 1;
		sound.playSfx(LimpSoundController.SFX_SOUND.SFX_BELKA_SHOOT);
		LoadTilemaps.Instance.zoneNum = 2;
		sound.playSfx(LimpSoundController.SFX_SOUND.SFX_BELKA_SHOOT);
		// Three calls give two sounds, so in one of these zones the squirrel shot plays nothing.
		Assert.Equal(new[] { "sfxShishkaShoot", "sfxIcecleShoot" }, EngineHost.SoundsPlayed);
		PlayerPrefs.SetInt("sound", 0);
		sound.playSfx(LimpSoundController.SFX_SOUND.SFX_SPAWN);
		// With the sound preference at 0, no sound plays.
		Assert.Equal(2, EngineHost.SoundsPlayed.Count);
	}

	[Fact]
	public void BuildInfoShowsFrameRateTriesAndLevel()
	{
		Session s = new Session();
		s.StartLevel(1);
		s.Do("wait 0.6");
		// On the host the label reads 60 FPS, TC and LS at 0, and L as level 1.
		Assert.Equal("host  60.00 FPS, TC: 0, LS: 0, L: 1", Session.Text("BuildInfo"));
		// The label is drawn in green.
		Assert.Equal(Color.green.g, Session.Get<UILabel>("BuildInfo").color.g);
	}
}
