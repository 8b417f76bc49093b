// Debug component on the "TimeScale" scene object: sets how fast the game clock runs.
using UnityEngine;

public class TimeScale : MonoBehaviour
{
    public float timeScale = 1f;

    private void Start()
    {
        Time.timeScale = timeScale;
    }

    public float getTimeScale()
    {
        return Time.timeScale;
    }

    public void setTimeScale(float newTimeScale)
    {
        timeScale = newTimeScale;
        Time.timeScale = newTimeScale;
    }
}
