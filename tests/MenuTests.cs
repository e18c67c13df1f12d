/*
 * Drives the menu scene through a fresh Session per test, issuing text commands such as click,
 * type, key and wait, then checking scene objects, saved PlayerPrefs values and the sounds the
 * host recorded. Because the settings window is what a first launch shows, most tests click
 * Settings_back before reaching the main window. Relaunch boots again on the same save folder,
 * which lets tests check values that must survive a restart.
 */
using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

/// <summary>Scene 0: the menu windows, settings, level select, intro, menu life and music (J1-J8).</summary>
public class MenuTests
{
	[Fact]
	public void MainMenuCountsLaunchesOpensSettingsFirstSwitchesWindowsAndQuitsSaving()
	{
		// The constructor makes a new temporary save folder, so this first boot is expected to
		// count as launch 1 and open settings rather than main.
		Session s = new Session();
		Assert.NotNull(Session.Find("settings"));
		Assert.Null(Session.Find("main"));
		Assert.Equal(1, PlayerPrefs.GetInt("StartCount", 0));

		s.Do("click Settings_back");
		Assert.Equal("0", Session.Text("Score"));
		Assert.Equal(PlayerPrefs.GetString("name", null), Session.Get<UIInput>("Player_name").value);
		s.Do("click Button_help");
		Assert.NotNull(Session.Find("help"));
		// The walking groups are expected to pause while help is open and resume once the return
		// has had 0.1 s to play out.
		WalkmanGroup[] groups = Session.Get<GroupController>("Groups").WalkmanGroups;
		Assert.All(groups, g => Assert.True(g.Pause));
		s.Do("click Help_back", "wait 0.1");
		Assert.NotNull(Session.Find("main"));
		Assert.All(groups, g => Assert.False(g.Pause));

		// The score is changed only in memory; seeing "7" after the relaunch shows that quitting
		// with Escape is expected to save it.
		GameDataManager.Instance.scoreInLevel[0] = 7;
		s.Do("key Escape");
		Assert.True(EngineHost.QuitRequested);

		// The same save folder is reused, so the count rises to 2 and this launch opens straight
		// onto the main window.
		s.Relaunch();
		Assert.Equal(2, PlayerPrefs.GetInt("StartCount", 0));
		Assert.NotNull(Session.Find("main"));
		Assert.Equal("7", Session.Text("Score"));
	}

	[Fact]
	public void SettingsNameMusicSoundVibroResetAndBack()
	{
		Session s = new Session();
		// Only the first word of the typed text is expected to be stored.
		s.Do("type Input_name Alexander the Great");
		Assert.Equal("Alexander", PlayerPrefs.GetString("name", null));
		// Empty input falls back to the default name.
		s.Do("type Input_name ");
		Assert.Equal("Player Name", PlayerPrefs.GetString("name", null));

		Assert.Contains("musicMenu", EngineHost.SoundsPlayed);
		s.Do("click Checkbox_music");
		Assert.Equal(0, PlayerPrefs.GetInt("music", 1));
		Assert.False(Session.Get<UIToggle>("Checkbox_music").value);
		// Clearing the record first checks that turning music back on plays exactly one menu
		// track.
		EngineHost.SoundsPlayed.Clear();
		s.Do("click Checkbox_music");
		Assert.Equal(new[] { "musicMenu" }, EngineHost.SoundsPlayed);

		s.Do("click Checkbox_sound");
		Assert.Equal(0, PlayerPrefs.GetInt("sound", 1));
		Assert.Equal(0f, NGUITools.soundVolume);
		// With sound off, the effect is played straight through the controller to show that it is
		// muted there too, not just in the menu.
		EngineHost.SoundsPlayed.Clear();
		Session.Get<LimpSoundController>("LSoundManager").playSfx(LimpSoundController.SFX_SOUND.SFX_WIN);
		Assert.Empty(EngineHost.SoundsPlayed);

		// The vibro checkbox is expected to write the "cheat" and "all_levels" keys.
		s.Do("click Checkbox_vibro");
		Assert.Equal(1, PlayerPrefs.GetInt("cheat", 0));
		Assert.Equal(0, PlayerPrefs.GetInt("all_levels", 1));
		s.Do("click Checkbox_vibro", "click Button_reset");
		Assert.Equal(new[] { 1, 1, 1 }, new[] { "music", "sound", "vibro" }.Select(k => PlayerPrefs.GetInt(k, 0)));
		Assert.True(Session.Get<UIToggle>("Checkbox_sound").value);

		// advPaid was reset to false by the Session constructor, so the adv key stays 1 and the
		// button stays usable.
		s.Do("click Adv_button");
		Assert.Equal(1, PlayerPrefs.GetInt("adv", 1));
		Assert.True(Session.Get<UIImageButton>("Adv_button").isEnabled);
		s.Do("set Adv_window active true", "click Adv_Yes_button");
		Assert.Null(Session.Find("Adv_window"));

		s.Do("key Escape");
		// The key is still held the next frame, when the main window is back.
		Input.keysHeld.Add(KeyCode.Escape);
		Game.Frames(1);
		Assert.False(EngineHost.QuitRequested);
		Assert.NotNull(Session.Find("main"));
		s.Do("click Button_settings", "click Settings_back");
		Assert.NotNull(Session.Find("main"));
	}

	[Fact]
	public void RemoveAdsButtonIsDisabledOnceBought()
	{
		Session s = new Session();
		// Set after construction, because the constructor clears both paid flags.
		IABController.advPaid = true;
		s.Do("click Adv_button");
		Assert.Equal(0, PlayerPrefs.GetInt("adv", 1));
		Assert.False(Session.Get<UIImageButton>("Adv_button").isEnabled);
	}

	[Fact]
	public void HelpReturnsToMainByButtonAndEscape()
	{
		Session s = new Session();
		s.Do("click Settings_back", "click Button_help", "click Help_back");
		Assert.NotNull(Session.Find("main"));
		// Escape is expected to close help just as the back button does.
		s.Do("click Button_help", "key Escape");
		Assert.NotNull(Session.Find("main"));
		Assert.Null(Session.Find("help"));
	}

	[Fact]
	public void LevelSelectShowsOneButtonPerLevelLockedAsSavedAndUnlocksOnlyWhenPaid()
	{
		Session s = new Session();
		s.Do("click Settings_back", "click Button_start");
		int levels = Scenes.ShippedLevels;
		Assert.Equal(3, levels);
		Assert.True(Session.Get<UIButton>("Level_Button_01").isEnabled);
		// On fresh save data only level 1 is open; each button shows its number and no stars yet.
		Assert.False(Session.Get<UIButton>("Level_Button_02").isEnabled);
		Assert.Equal("2", Session.Get<StartLevelButton>("Level_Button_02").Text.text);
		Assert.Equal("stars_0", Session.Find("Level_Button_01").transform.Find("Stars").GetComponent<UISprite>().spriteName);

		// Unlocking without levelsPaid changes nothing; once paid, level 3 opens and the unlock
		// button disables itself.
		s.Do("click Button_unlock");
		Assert.False(Session.Get<UIButton>("Level_Button_03").isEnabled);
		IABController.levelsPaid = true;
		s.Do("click Button_unlock");
		Assert.True(Session.Get<UIButton>("Level_Button_03").isEnabled);
		Assert.False(Session.Get<UIImageButton>("Button_unlock").isEnabled);
		s.Do("key Escape");
		Assert.NotNull(Session.Find("main"));
	}

	[Fact]
	public void LevelTutorialHintHidesAfterEightLaunches()
	{
		Session s = new Session();
		s.Do("click Settings_back", "click Button_start");
		Assert.NotNull(Session.Find("level_tutorial_root"));
		// The first launch plus eight relaunches make nine boots on the same data; no
		// Settings_back is needed after a relaunch.
		for (int i = 0; i < 8; i++) s.Relaunch();
		s.Do("click Button_start");
		Assert.Null(Session.Find("level_tutorial_root"));
	}

	[Fact]
	public void UnlockedLevelButtonStartsItsLevelAndALockedOneDoesNothing()
	{
		Session s = new Session();
		// Level 2 is locked on fresh data, so its click leaves scene 0 loaded.
		s.Do("click Settings_back", "click Button_start", "click Level_Button_02", "wait 0.1");
		Assert.Equal(0, Application.loadedLevel);
		s.Do("click Level_Button_01", "wait 0.1");
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(LoadTilemaps.Instance.isLevelLoaded);
		Assert.Equal("1", LoadTilemaps.Instance.NumberLoadLevel);
		Assert.NotNull(Session.Find("LavelMap"));
	}

	[Fact]
	public void IntroGivesWayToLevelSelectAfterTwoSeconds()
	{
		Session s = new Session();
		// The intro is activated by hand; at 1.9 s it is still shown, and by 2.1 s it has handed
		// over to level select.
		s.Do("click Settings_back", "set intro active true", "wait 1.9");
		Assert.NotNull(Session.Find("intro"));
		s.Do("wait 0.2");
		Assert.Null(Session.Find("intro"));
		Assert.NotNull(Session.Find("levels"));
	}

	[Fact]
	public void WalkingGroupsCrossTheMenuAndParticlesFollowADrag()
	{
		Session s = new Session();
		s.Do("click Settings_back", "wait 2");
		// After the first 2 s at least one group is expected to be active, and it must move right
		// by more than 0.5 units over the next 2 s.
		WalkmanGroup group = Session.Get<GroupController>("Groups").WalkmanGroups.First(g => g.gameObject.activeSelf);
		float x = group.transform.position.x;
		s.Do("wait 2");
		Assert.True(group.transform.position.x > x + 0.5f);
		// A walker hidden at one start of its group walks again at a later start.
		GameObject[] others = Session.Get<GroupController>("Groups").WalkmanGroups.SelectMany(g => g.Walkmans.Skip(1)).Select(w => w.gameObject).ToArray();
		// Each flag latches with |=, so a walker passes once it has been seen inactive and later
		// active again; skipping the first walker of each group leaves it out, and 600 s gives
		// WaitUntil 36000 one-frame steps.
		bool[] hidden = new bool[others.Length];
		s.WaitUntil(() => Enumerable.Range(0, others.Length).Any(i => (hidden[i] |= !others[i].activeSelf) && others[i].activeInHierarchy), 600);

		Particle_manager particles = Session.Get<Particle_manager>("Particle_manager");
		// After a drag from (0,0) to (1,1) the particles rest at (1,1), to two decimals, and are
		// no longer playing.
		s.Do("drag 0 0 1 1");
		Assert.Equal(1f, particles.particle.transform.localPosition.x, 2);
		Assert.Equal(1f, particles.particle.transform.localPosition.y, 2);
		Assert.False(particles.system.isPlaying);
		// A touch moving without the mouse puts the particles under the finger.
		EngineHost.SetTouch(Camera.main.WorldToScreenPoint(new Vector3(2, 1, 0)), new Vector2(5, 5), TouchPhase.Moved);
		Game.Frames(1);
		Assert.Equal(2f, particles.particle.transform.localPosition.x, 2);
		Assert.Equal(1f, particles.particle.transform.localPosition.y, 2);
	}

	[Fact]
	public void MenuMusicPlaysOnlyWhileMusicIsOn()
	{
		Session s = new Session();
		Assert.Contains("musicMenu", EngineHost.SoundsPlayed);
		// Music turned off is saved, so the next launch must not start the menu track.
		s.Do("click Checkbox_music");
		EngineHost.SoundsPlayed.Clear();
		s.Relaunch();
		Assert.DoesNotContain("musicMenu", EngineHost.SoundsPlayed);
	}
}
