/*
 * Pause toggle that stops game time by setting Time.timeScale to 0 and resumes at
 * SpeedButton.curSpeed, swapping its sprite between the two atlas names. Escape and the app going
 * to background go through the same OnClick and also open or close the UIButtonActivate target
 * panel.
 */
using UnityEngine;

public class PauseButton : MonoBehaviour {
	
	public string pauseImgNameInAtlas;
	public string	playImgNameInAtlas;
	
	float prevTimeScale;
	bool isPaused = false;
	
	// Use this for initialization
	void Start () {
		transform.FindChild("Background").GetComponent<UISprite>().spriteName = pauseImgNameInAtlas;
		Time.timeScale = 1f;
		prevTimeScale = 1f;
	}
	
	
	void OnClick()
	{
		Debug.Log("Pause OnClick:" + Time.timeScale);
		// Only an exact 1x or 2x counts as running; any other scale, including 0, is treated as
		// paused and resumes to curSpeed.
		if (Time.timeScale == 1.0f || Time.timeScale == 2.0f) {
			transform.FindChild("Background").GetComponent<UISprite>().spriteName = playImgNameInAtlas;
			prevTimeScale = Time.timeScale;
			Time.timeScale = 0f;
			isPaused = true;
		}else {
			transform.FindChild("Background").GetComponent<UISprite>().spriteName = pauseImgNameInAtlas;
			Time.timeScale = SpeedButton.curSpeed;
			isPaused = false;
		}
		
	}
	
	void OnApplicationPause(bool pauseStatus){
		if (Time.timeScale != 0f){
			if (pauseStatus){
				OnClick();
				GetComponent<UIButtonActivate>().target.SetActive(true);
				GetComponent<UIButtonActivate>().state = !GetComponent<UIButtonActivate>().state;
			}
		}
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		// пауза в прототипе привязана к Esc
		if (Input.GetKeyDown(KeyCode.Escape)){
			OnClick();
			// isPaused already holds the state after OnClick, so the panel opens on pausing and
			// closes on resuming.
			if (isPaused){
				// применяем отрытие панель настроек
				GetComponent<UIButtonActivate>().target.SetActive(true);
				GetComponent<UIButtonActivate>().state = !GetComponent<UIButtonActivate>().state;
			} else {
				// применяем закрытие панели настроек
				GetComponent<UIButtonActivate>().target.SetActive(false);
				GetComponent<UIButtonActivate>().state = !GetComponent<UIButtonActivate>().state;
			}
		}
	}
}
