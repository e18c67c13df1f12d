/*
 * Counts a level's time limit down in whole seconds on the NGUI label "Timer_Label". When it
 * reaches zero it posts "TimeIsOver" through NotificationCenter and stops. Level loading sets the
 * start value with SetTime, and Start shows it at once.
 */
using UnityEngine;

public class Timer : MonoBehaviour
{
    private static Timer instance;

    private UILabel _timerLabel;

    /// <summary>
    /// Collects frame time; it is reset on each full second, and any fraction beyond the second is
    /// dropped.
    /// </summary>
    private float _secontCounter;
    private bool _stopTimer;

    public int _minute = 1;
    public int _second = 2;

    public static Timer Instance
    {
        get
        {
			if (instance == null)
				return instance = new GameObject("GameTimer").AddComponent<Timer>();
			return instance;
        }
    }

    private void Awake()
    {
        
    }

    private void Start()
    {
        _timerLabel = GameObject.Find("Timer_Label").GetComponent<UILabel>();
        if (_timerLabel == null)
        {
            Debug.LogWarning("Timer_Label not found !!!!! Create NGUI Label and named then (Timer_Label)");
        }
        CheckTime();        
    }    

    private void Update()
    {
        if (_stopTimer) return;

        _secontCounter += Time.deltaTime;
        // Example: from 1 : 02, one tick shows "1 : 01", the next reaches 0 and rolls over to "0 :
        // 59".
        if (_secontCounter >= 1f)
        {
            _secontCounter = 0f;
            _second--;
            CheckTime();
        }
    }
    
    private void CheckTime()
    {
        // A second count of 0 with minutes left becomes (minute − 1) : 59, so after SetTime(3) the
        // label first reads "2 : 59".
        if (_second <= 0)
        {
            if (_minute == 0)
            {
                NotificationCenter.DefaultCenter.PostNotification(this, "TimeIsOver");
                // Nothing in this class clears the flag, so the countdown ends for good.
                _stopTimer = true;
            }
            else
            {
                _minute--;
                _second = 59;
            }
                
        }

        // Seconds below 10 get a leading zero, for example "0 : 07".
        if (_second >= 10)
            _timerLabel.text = _minute + " : " + _second;
        else
            _timerLabel.text = _minute + " : 0" + _second;
    }

    public void SetTime(int minute)
    {
        _minute = minute;
        _second = 0;
		Debug.Log ("Timer Start with time " + _minute + " minute");
    }

    public void SetTime(int minute, int second)
    {
        _minute = minute;
        _second = second;
    }
}
