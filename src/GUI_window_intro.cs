using UnityEngine;
using System.Collections;

public class GUI_window_intro : MonoBehaviour {

	public GUI_window_levels levels;



	/// <summary>
	/// Waits the given number of seconds, then swaps this window for the level picker.
	/// </summary>
	public IEnumerator WaitAndGo(float seconds ){
		yield return new WaitForSeconds(seconds);
		this.gameObject.SetActive(false);
		levels.gameObject.SetActive(true);
	}

	/// <summary>
	/// A new two-second wait starts each time the window is enabled.
	/// </summary>
	public void OnEnable(){
		StartCoroutine(WaitAndGo(2));


	}

	// Use this for initialization
	void Start () {


	}
	
	// Update is called once per frame
	void Update () {

	}
}
