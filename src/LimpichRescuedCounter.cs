/*
 * Counts LimpichIsTeleport notifications, registered for in Awake, and shows the running total
 * from 0 in this object's UILabel.
 */
using UnityEngine;

public class LimpichRescuedCounter : MonoBehaviour {

	int countLimpichRescued = 0;
	
	void Awake(){
		NotificationCenter.DefaultCenter.AddObserver(this, "LimpichIsTeleport");
	}
	
	// Use this for initialization
	void Start () {
		countLimpichRescued = 0;
	}
	
	void LimpichIsTeleport(){
		countLimpichRescued++;
		GetComponent<UILabel>().text = countLimpichRescued.ToString();
	}
}
