/*
 * Help screen that hides itself and shows the main window when its back button is clicked or while
 * Escape is held.
 */
using UnityEngine;

public class GUI_window_help : MonoBehaviour {

	public UIEventListener Button_back;
	public GUI_window_main back;
	// Use this for initialization
	void Start () {
		Button_back.onClick += OnBackClick;
	}

	private void OnBackClick(GameObject sender){
		this.gameObject.SetActive(false);
		back.gameObject.SetActive(true);
	}

	void Update () 
	{
		if (Input.GetKey(KeyCode.Escape))
		{
			Debug.Log("Back key help");
			back.gameObject.SetActive(true);
			this.gameObject.SetActive(false);
		}
	}
}
