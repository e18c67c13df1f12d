using UnityEngine;

/// <summary>
/// Loads the level scene (1) and, once it is loaded, hands the level number to the map loader,
/// which builds the level. Kept across scene loads.
/// </summary>
public class SceneManager : MonoBehaviour
{
	private static SceneManager instance;
	private string levelToLoad;

	public static SceneManager Instance {
		get {
			if (instance == null) {
				instance = new GameObject("SceneManager").AddComponent<SceneManager>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}

	public string BeginLoadGameLevel {
		set {
			levelToLoad = value;
			Application.LoadLevel(1);
		}
	}

	public void ReloadLevel()
	{
		Application.LoadLevel(1);
	}

	void OnLevelWasLoaded(int level)
	{
		if (level == 1 && levelToLoad != null)
			LoadTilemaps.Instance.NumberLoadLevel = levelToLoad;
	}
}
