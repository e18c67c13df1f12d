/*
 * Sets the camera's starting x from the screen aspect ratio: a 16:9 screen gives 1.78 * 3, about
 * 5.33. On the first frame a "Spawner" object exists, it shifts the camera right so the spawner
 * comes into view.
 */
using UnityEngine;

public class RepositionCamera : MonoBehaviour {
	bool bStarted = false;
	
	void Start() {
		float ratio = (float)Screen.width / (float)Screen.height;
		float tx = ratio * 3f;
		float ty = -2.88f;
		
		transform.position = new Vector3(tx, ty, -10.0f);
	}
	
	public void Update() {
		if (bStarted == true) {
			return;
		}
		
		GameObject spawner = GameObject.Find("Spawner");
		if (spawner != null) {
			bStarted = true;
			
			Vector3 right = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, Camera.main.pixelHeight));
			// dx is positive when the spawner lies right of the view's top-right corner. The
			// camera then moves by dx plus 0.32.
			float dx = spawner.transform.position.x - right.x;
			if (dx > 0) {
				transform.position = new Vector3(transform.position.x + dx + 0.32f, transform.position.y, transform.position.z);
			}
		}
	}
}
