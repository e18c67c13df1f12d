/*
 * Debug overlay that writes the build string, the average frames per second over each
 * updateInterval, and the try count and time sum of the current level to a UILabel. The label is
 * coloured by frame rate. Without a label assigned, the component disables itself.
 */
using UnityEngine;

public class BuildInfo : MonoBehaviour
{
    public string BuildDate = string.Empty;
    public UILabel label;

    public float updateInterval = 0.5f;

    private float accum = 0;
    private int frames = 0;
    private float timeleft = 0;

    void Start()
    {
        if (!label)
        {
            Debug.Log("UtilityFramesPerSecond needs a Label component!");
            enabled = false;
            return;
        }
        timeleft = updateInterval;
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Adds the instantaneous rate per frame; for example, 30 frames of 1/60 s at timeScale 1
        // sum to 1800, which averages to 60 FPS. A timeScale of 0 reads as 0 FPS.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        if (timeleft <= 0.0)
        {
            float fps = accum / frames;
            int TryC = 0;
            int TimeLev = 0;
            try
            {
                // Level numbers are 1-based here; any exception leaves both values at 0.
                TryC = GameDataManager.Instance.levelTryCounter[(LoadTilemaps.Instance.NumberLoadLevelInt - 1)];
                TimeLev = GameDataManager.Instance.levelTimeSum[(LoadTilemaps.Instance.NumberLoadLevelInt - 1)];
            }
            catch { }
            string format = string.Format("{0}  {1:F2} FPS, TC: {2}, LS: {3}, L: {4}", BuildDate, fps, TryC, TimeLev, LoadTilemaps.Instance.NumberLoadLevel);
            label.text = format;

            // Below 10 FPS shows red, 10 up to 30 shows yellow, and 30 or more shows green.
            if (fps < 10)
                label.color = Color.red;
            else
                if (fps < 30)
                    label.color = Color.yellow;
                else
                    label.color = Color.green;

            // Starts a fresh interval so each reading averages only its own frames.
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
}
