/*
 * Checks the saved game data and the editor tools against real files: BinarySaver and
 * GameDataManager for the save file, IOSSaverForLimpich for preferences, and tool components added
 * and started by Session commands. Each tool test sets a flag field to run its tool and then sees
 * the flag drop back to false. The sprite tool test works in a temporary copy of the levels by
 * changing the current directory, and puts it back in finally so later tests resolve paths from
 * Session.Root. Sprite64 builds 64 by 64 sprites from a pixel predicate for the collider tracer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using GameHost;
using UnityEngine;
using Xunit;

/// <summary>Saved data and the editor tools (J34-J39).</summary>
public class DataTests
{
	/// <summary>
	/// A serializable type other than GameData, used to show that Load refuses to rebuild it.
	/// </summary>
	[Serializable]
	public class Foreign { public int value = 1; }

	static string SaveFile { get { return Path.Combine(Application.persistentDataPath, "GameData.dat"); } }

	[Fact]
	public void GameDataIsMadeOnFirstRunStoresLevelResultsAndIsReadBack()
	{
		Session s = new Session();
		// Creating the Session is enough to write the save file on first run.
		GameData data = (GameData)BinarySaver.Load(SaveFile);
		// In unLockedLevel false marks an open level: level 1 starts open, and UnlockAllLevels
		// below turns every entry false.
		Assert.Equal(new[] { false, true, true }, data.unLockedLevel);
		Assert.Equal(new[] { 0, 0, 0 }, data.countStarsInLevel);

		GameDataManager.Instance.SetDataToLevel(1, 3, 100);
		// Level 1 gets 3 stars and 100 points, level 3 gets 2 stars and 50; totalScore sums the
		// points to 150.
		GameDataManager.Instance.SetDataToLevel(3, 2, 50);
		// Relaunch rebuilds the game from the file, so the buttons below show what was saved.
		s.Relaunch();
		s.Do("click Button_start");
		Assert.True(Session.Get<UIButton>("Level_Button_02").isEnabled);
		// Level 3 stays locked despite its stored result; only level 1's result opened level 2.
		Assert.False(Session.Get<UIButton>("Level_Button_03").isEnabled);
		Assert.Equal("stars_3", Session.Find("Level_Button_01").transform.Find("Stars").GetComponent<UISprite>().spriteName);
		Assert.Equal(150, GameDataManager.Instance.totalScore);

		GameDataManager.Instance.UnlockAllLevels();
		Assert.True(Session.Get<UIButton>("Level_Button_03").isEnabled);
		// Unlocking every level is written to the file at once.
		Assert.Equal(new[] { false, false, false }, ((GameData)BinarySaver.Load(SaveFile)).unLockedLevel);
	}

	[Fact]
	public void ALevelPlayedWithoutASaveFileSavesOneEntryPerLevel()
	{
		Session s = new Session();
		// Without a save file, playing and quitting level 1 writes a new one with three entries,
		// the first open.
		File.Delete(SaveFile);
		s.StartLevel(1);
		s.Do("wait 1", "quit");
		Assert.Equal(new[] { false, true, true }, ((GameData)BinarySaver.Load(SaveFile)).unLockedLevel);
	}

	[Fact]
	public void SaveFileNamingAForeignTypeIsRefused()
	{
		new Session();
		string file = Path.Combine(Application.persistentDataPath, "foreign.dat");
		BinarySaver.Save(new Foreign(), file);
		// Load throws SerializationException for a type it will not rebuild, also when it sits
		// inside a List.
		Assert.Throws<SerializationException>(() => BinarySaver.Load(file));
		BinarySaver.Save(new List<Foreign> { new Foreign() }, file);
		Assert.Throws<SerializationException>(() => BinarySaver.Load(file));
		// A missing file gives null rather than an exception.
		Assert.Null(BinarySaver.Load(file + ".missing"));
	}

	[Fact]
	public void PreferenceArraysSaveAndLoadTheGameData()
	{
		new Session();
		// Before any save the preferences hold no stars.
		Assert.Empty(IOSSaverForLimpich.Load().countStarsInLevel);
		GameData data = new GameData(new[] { 3, 1 }, new[] { 90, 20 }, new[] { false, true }, new[] { 4, 2 }, new[] { 60, 30 });
		IOSSaverForLimpich.Save(data, 2);
		// The data must come back after EngineHost.Reset, so the arrays are read from the
		// preferences.
		EngineHost.Reset();
		GameData back = IOSSaverForLimpich.Load();
		Assert.Equal(data.countStarsInLevel, back.countStarsInLevel);
		Assert.Equal(data.scoreInLevel, back.scoreInLevel);
		Assert.Equal(data.unLockedLevel, back.unLockedLevel);
		Assert.Equal(data.levelTryCounter, back.levelTryCounter);
		Assert.Equal(data.levelTimeSum, back.levelTimeSum);
	}

	[Fact]
	public void DeleteSavedDataFileWipesTheSaveAndPreferences()
	{
		Session s = new Session();
		Assert.True(File.Exists(SaveFile));
		// add puts the DeleteSavedDataFile component on Tools; setting its flag runs the wipe.
		s.Do("add Tools DeleteSavedDataFile", "set Tools DeleteSavedDataFile.deleteSavedDataFile true");
		Assert.False(File.Exists(SaveFile));
		Assert.False(PlayerPrefs.HasKey("StartCount"));
		// The flag resets after one run.
		Assert.False(Session.Get<DeleteSavedDataFile>("Tools").deleteSavedDataFile);
	}

	[Fact]
	public void SpriteToolCutsTheGroundTilesetIntoTileSpritesAndBakesPrefabs()
	{
		Session s = new Session();
		string work = Directory.CreateTempSubdirectory("tileset").FullName;
		string levels = Path.Combine(work, "Assets", "Resources", "Levels");
		Directory.CreateDirectory(levels);
		foreach (string f in Directory.GetFiles(Path.Combine(Session.Root, "Assets", "Resources", "Levels")))
			File.Copy(f, Path.Combine(levels, Path.GetFileName(f)));
		// The tool writes under relative Assets paths, so the current directory decides where the
		// sprites go.
		Directory.SetCurrentDirectory(work);
		try
		{
			// LevelsCount 4 asks for more levels than the copy holds, and create picks the mode
			// before Bake starts it.
			s.Do("add Tools CreateSpritePrefabsFromSpriteMap", "set Tools CreateSpritePrefabsFromSpriteMap.LevelsCount 4",
				"set Tools CreateSpritePrefabsFromSpriteMap.create CreateSprites", "set Tools CreateSpritePrefabsFromSpriteMap.Bake true");
			string[] sprites = Directory.GetFiles(Path.Combine(levels, "ground_0", "sprites")).Select(Path.GetFileName).OrderBy(n => n).ToArray();
			// The files are named after tile ids 177 to 180, sorted by name.
			Assert.Equal(new[] { "sprite177.png", "sprite178.png", "sprite179.png", "sprite180.png" }, sprites);
			Texture2D sheet = Resources.Load<Texture2D>("Levels/ground_0");
			Texture2D third = Resources.Load<Texture2D>("Levels/ground_0/sprites/sprite179");
			// Level 4 does not exist: it is skipped and the bake ends.
			Assert.False(Session.Get<CreateSpritePrefabsFromSpriteMap>("Tools").Bake);
			Assert.Equal(64, third.width);
			// The third tile is the 64 by 64 block at x 128 of the sheet (0, 64, 128 for the first
			// three).
			Assert.Equal(sheet.GetPixels(128, 0, 64, 64), third.GetPixels());

			s.Do("set Tools CreateSpritePrefabsFromSpriteMap.create CreatePrefabs", "set Tools CreateSpritePrefabsFromSpriteMap.Bake true");
			// The log names level 3 as the one using ground_0 for CreatePrefabs.
			Assert.Contains("Level 3 use tile map = ground_0 begin CreatePrefabs", s.Log);
			Assert.False(Session.Get<CreateSpritePrefabsFromSpriteMap>("Tools").Bake);
			// Baking leaves no tile objects named sprite in the scene.
			Assert.DoesNotContain(EngineHost.SceneObjects, o => o.name.StartsWith("sprite"));
		}
		finally
		{
			Directory.SetCurrentDirectory(Session.Root);
		}
	}

	/// <summary>
	/// A pixel is clear only when both x and y are at least 64 - transparentCorner, so 24 clears
	/// the top right square from 40 to 63 and 0 clears nothing.
	/// </summary>
	static GameObject Sprite64(int transparentCorner)
	{
		return Sprite64((x, y) => x < 64 - transparentCorner || y < 64 - transparentCorner);
	}

	static GameObject Sprite64(Func<int, int, bool> opaque)
	{
		Texture2D tex = new Texture2D(64, 64, TextureFormat.ARGB32, false);
		Color[] pixels = new Color[64 * 64];
		for (int y = 0; y < 64; y++)
			for (int x = 0; x < 64; x++)
				pixels[y * 64 + x] = new Color(1, 1, 1, opaque(x, y) ? 1 : 0);
		tex.SetPixels(pixels);
		GameObject go = new GameObject("Shape");
		go.transform.position = new Vector3(20, 20, 0);
		// Sprite.Create defaults to 100 pixels per unit and the pivot is the centre, so the sprite
		// spans 0.32 either side of the object's position.
		go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(tex, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
		return go;
	}

	[Fact]
	public void ColliderIsTracedFromTheSpritesOpaquePixels()
	{
		Session s = new Session();
		GameObject go = Sprite64(24);
		go.AddComponent<Create2DCollider>();
		s.Do("wait 0.05");
		// With the object at (20, 20): (19.72, 20.28) is pixel (4, 60), opaque; (20.28, 20.28) is
		// pixel (60, 60), in the clear corner; x 20.4 lies past the sprite's edge at 20.32.
		Assert.NotNull(Physics2D.OverlapPoint(new Vector2(20, 20)));
		Assert.NotNull(Physics2D.OverlapPoint(new Vector2(19.72f, 20.28f)));
		Assert.Null(Physics2D.OverlapPoint(new Vector2(20.28f, 20.28f)));
		Assert.Null(Physics2D.OverlapPoint(new Vector2(20.4f, 20)));

		GameObject edge = Sprite64(0);
		edge.transform.position = new Vector3(30, 20, 0);
		Create2DCollider tracer = edge.AddComponent<Create2DCollider>();
		tracer.typeOfUseCollider = ColliderType.EdgeCollider;
		s.Do("wait 0.05");
		// In edge mode no polygon collider is added, and the outline has at least three points.
		Assert.Null(edge.GetComponent<PolygonCollider2D>());
		Assert.True(edge.GetComponent<EdgeCollider2D>().points.Length >= 3);

		// Two blobs give two edge colliders, and baking again replaces them.
		GameObject blobs = Sprite64((x, y) => y >= 8 && y < 24 && (x < 16 || x >= 40));
		blobs.transform.position = new Vector3(40, 20, 0);
		Create2DCollider twice = blobs.AddComponent<Create2DCollider>();
		twice.typeOfUseCollider = ColliderType.EdgeCollider;
		s.Do("wait 0.05");
		// BAKE runs the trace again; still two colliders means the old ones were replaced, not
		// added to.
		twice.BAKE = true;
		s.Do("wait 0.05");
		Assert.Equal(2, blobs.GetComponents<EdgeCollider2D>().Length);

		// A clear sprite bakes to no edge at all.
		Create2DCollider clear = Sprite64((x, y) => false).AddComponent<Create2DCollider>();
		clear.typeOfUseCollider = ColliderType.EdgeCollider;
		s.Do("wait 0.05");
		// The bake completes even with nothing to trace.
		Assert.True(clear.isCompliteBake);
		Assert.Empty(clear.GetComponents<EdgeCollider2D>());
	}

	[Fact]
	public void ArrayMathConvertsBetweenOneAndTwoDimensionsAndFlipsRows()
	{
		// Rows fill in order, three to a row: row 1 is 4, 5, 6 and the seventh element is left
		// out.
		int[][] two = ArrayMath.TwoDimensionalArrayFromOneDimensional(new[] { 1, 2, 3, 4, 5, 6, 7 }, 2, 3);
		Assert.Equal(new[] { 4, 5, 6 }, two[1]);
		Assert.Equal(new[] { 1, 2, 3, 9 }, ArrayMath.OneDimensionalArrayFromTwoDimensional(new[] { new[] { 1, 2 }, new[] { 3, 9 } }));
		// Flipping reverses the row order.
		Assert.Equal(new[] { new[] { 4, 5, 6 }, new[] { 1, 2, 3 } }, ArrayMath.FlipTwoDimensionalArray(two));
		// Too few elements for 2 by 2 throws exactly Exception.
		Assert.Throws<Exception>(() => ArrayMath.TwoDimensionalArrayFromOneDimensional(new[] { 1, 2 }, 2, 2));
		Assert.Throws<ArgumentNullException>(() => ArrayMath.OneDimensionalArrayFromTwoDimensional<int>(null));
	}
}
