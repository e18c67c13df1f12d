using UnityEngine;

public class CameraPPHelper : MonoBehaviour {

	public Camera cam;

	// Update is called once per frame
	void Update () {
		// The orthographic size follows the screen height every frame; for example a height of
		// 1200 gives 1200/6/100 = 2.
		cam.orthographicSize = Screen.height/6f/100.0f;
	}

}
