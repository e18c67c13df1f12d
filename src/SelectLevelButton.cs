using UnityEngine;

/// <summary>
/// Sits on a level button beside StartLevelButton: hands it the level number, makes a locked
/// button unclickable and shows the level's stars.
/// </summary>
public class SelectLevelButton : MonoBehaviour
{
	public UISprite Stars;

	public int SetLevelNumber {
		set {
			GetComponent<StartLevelButton>().Level = value;
		}
	}

	public bool isLevelLocked {
		set {
			GetComponent<UIButton>().isEnabled = !value;
		}
	}

	public int LevelStars {
		set {
			Stars.spriteName = "stars_" + value;
		}
	}
}
