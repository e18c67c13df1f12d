/*
 * Toggles Unity's global time scale between running and paused when a pause-button notification
 * arrives, and records the result in a TimeState field.
 */
using UnityEngine;
public class TimeScaleManager : MonoBehaviour {
    TimeState state = TimeState.Normar;
  private void Awake() {
    NotificationCenter.DefaultCenter.AddObserver(this, "OnPauseButtonClick");
    NotificationCenter.DefaultCenter.AddObserver(this, "OnSpeedButtonClick");
    state = TimeState.Normar;
  }
 
  private void OnPauseButtonClick() {
    // Only the exact values 1 and 0 toggle, so any other scale, such as 2, leaves both timeScale
    // and state unchanged.
    if (Time.timeScale == 1) {
      Time.timeScale = 0;
      state = TimeState.Pause;
    }
    else if (Time.timeScale == 0) {
      Time.timeScale = 1;
      state = TimeState.Normar;
    }
    Debug.Log(Time.timeScale);
  }
 
  private void OnSpeedButtonClick()
  {
 
  }
}

public enum TimeState {
  Normar,
  Pause
}
