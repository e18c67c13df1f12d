/*
 * Toggles game speed between 1x and 2x and keeps the choice in the static curSpeed, which
 * PauseButton reads on resume.
 */
using UnityEngine;

public class SpeedButton : MonoBehaviour {

	public static int curSpeed = 1;

    // Use this for initialization
    void Start () {
		curSpeed = 1;
	}
	
	void OnClick () {
        if (curSpeed == 1)
        {
            // переключили на скорость 2x
            transform.FindChild("Background").GetComponent<UISprite>().spriteName = "play";
			curSpeed = 2;
			// While paused (timeScale 0) only curSpeed changes, so the new speed takes effect when
			// PauseButton resumes.
			if (Time.timeScale != 0){
				Time.timeScale = 2.0f;
			}
        }
        else
        {
            // переключили на скорость 1x
            transform.FindChild("Background").GetComponent<UISprite>().spriteName = "speed";
			if (Time.timeScale != 0){
				Time.timeScale = 1.0f;
			}
			curSpeed = 1;
        }
	}

    /// <summary>
    /// Swaps the Fon sprite while the button is held.
    /// </summary>
    void OnPress(bool pressed)
    {
        if (pressed)
        {
            transform.FindChild("Fon").GetComponent<UISprite>().spriteName = "speed_bg_pressed";
        }
        else
        {
            transform.FindChild("Fon").GetComponent<UISprite>().spriteName = "speed_bg";
        }
    }
}
