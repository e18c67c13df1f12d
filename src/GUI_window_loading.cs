/*
 * Loading window that finds its progress-bar child again each time it becomes active.
 */
using UnityEngine;

public class GUI_window_loading : MonoBehaviour {
	public GroupController groups;
	public GameObject progress;

	void OnEnable(){
		progress = transform.FindChild("Anchor_Center").FindChild("Loading_progressbar").gameObject;
	}
}
