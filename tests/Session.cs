using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A launch of the game through the host, with its own save folder; the engine stand-in is global,
/// so tests run one at a time.
/// </summary>
public class Session
{
	public readonly List<string> Log = new List<string>();
	public readonly string DataDir;

	public static string Root
	{
		get
		{
			string dir = AppContext.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "Assets", "Resources"))) dir = Path.GetDirectoryName(dir);
			return dir;
		}
	}

	public Session(string dataDir = null)
	{
		DataDir = dataDir ?? Directory.CreateTempSubdirectory("game-data").FullName;
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
		Directory.SetCurrentDirectory(Root);
		IABController.levelsPaid = IABController.advPaid = false;
		Relaunch();
	}

	/// <summary>A new launch of the game on the same saved data.</summary>
	public void Relaunch()
	{
		// A new process starts the game's static counters afresh.
		GroupController.ActiveGroups = 0;
		EngineHost.Output = Log.Add;
		Game.Boot();
	}

	public void Do(params string[] commands)
	{
		foreach (string c in commands) Game.Do(c);
	}

	public static GameObject Find(string name) { return GameObject.Find(name); }

	public static T Get<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

	public static string Text(string name) { return Get<UILabel>(name).text; }

	public static LimpichController Walker(string name) { return Get<LimpichController>(name); }

	public static GameObject[] Walkers
	{
		get { return EngineHost.SceneObjects.Where(o => o.GetComponent<LimpichController>() != null && o.activeInHierarchy).ToArray(); }
	}

	/// <summary>From the menu of a new launch into level n.</summary>
	public void StartLevel(int n)
	{
		if (Find("settings") != null) Do("click Settings_back");
		if (n > 1) GameDataManager.Instance.UnlockAllLevels();
		Do("click Button_start", "click Level_Button_0" + n, "wait 0.1");
		Assert.Equal(1, Application.loadedLevel);
	}

	/// <summary>Waits until the named walker has been spawned.</summary>
	public LimpichController WaitFor(string walker)
	{
		for (int i = 0; i < 1200 && Find(walker) == null; i++) Game.Frames(1);
		return Walker(walker);
	}

	public void WaitUntil(Func<bool> condition, float seconds)
	{
		for (int i = 0; i < seconds * 60 && !condition(); i++) Game.Frames(1);
		Assert.True(condition(), "condition not met within " + seconds + " s");
	}

	public static void Place(LimpichController walker, float x, float y, bool facingRight = true)
	{
		walker.transform.position = new Vector3(x, y, 0);
		if (walker.transform.localScale.x > 0 != facingRight) walker.FlipNow();
	}

	public int Count(string line) { return Log.Count(l => l == line); }
}
