/*
 * Saves level progress to FHSPlayerPrefs under fixed keys and reads it back. Save writes five
 * per-level arrays, the level count and a presence flag. Load rebuilds a GameData from those
 * arrays only when the flag is set.
 */
using UnityEngine;
public static class IOSSaverForLimpich
{
	public static void Save(GameData gameData, int countLevel)
	{
		FHSPlayerPrefs.SetIntArray("starsinlevel", gameData.countStarsInLevel.ToArray());
		FHSPlayerPrefs.SetIntArray("scoreinlevel", gameData.scoreInLevel.ToArray());
		FHSPlayerPrefs.SetBoolArray("unLockedLevel", gameData.unLockedLevel.ToArray());
		FHSPlayerPrefs.SetInt("countLevel", countLevel);
		// Load checks this flag, so stored arrays are ignored until a Save has run.
		FHSPlayerPrefs.SetBool("GameDataIsExist", true);
		FHSPlayerPrefs.SetIntArray("levelTryCounter", gameData.levelTryCounter.ToArray());
		FHSPlayerPrefs.SetIntArray("levelTimeSum", gameData.levelTimeSum.ToArray());
	}

	public static GameData Load()
	{
		if (FHSPlayerPrefs.GetBool("GameDataIsExist"))
		{
			return new GameData(FHSPlayerPrefs.GetIntArray("starsinlevel"), //countStarsInLevel 
			                    FHSPlayerPrefs.GetIntArray("scoreinlevel"), //scoreInLevel
			                    FHSPlayerPrefs.GetBoolArray("unLockedLevel"), //unLockIsLevel
			                    FHSPlayerPrefs.GetIntArray("levelTryCounter"),
			                    FHSPlayerPrefs.GetIntArray("levelTimeSum"));
		}

		// With no saved flag, the result comes from GameData's parameterless constructor.
		return new GameData();
	}
}
