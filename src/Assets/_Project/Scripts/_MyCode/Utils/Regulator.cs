// Lets an action run at most a given number of times per second of battle time (0: every time, below 0: never).
using UnityEngine;

public class Regulator
{
    /// <summary>
    /// Seconds between allowed runs: 0 means always ready and -1 means never ready.
    /// </summary>
    private readonly double updatePeriod;
    private readonly bool startReady;
    private double nextUpdateTime;

    public Regulator(float updatesPerSecond, bool startReady = false)
    {
        if (updatesPerSecond > 0)
        {
            updatePeriod = 1.0 / updatesPerSecond;
        }
        else if (updatesPerSecond == 0)
        {
            updatePeriod = 0;
        }
        else
        {
            updatePeriod = -1;
        }
        this.startReady = startReady;
        reset();
    }

    public bool isReady()
    {
        if (updatePeriod == 0)
        {
            return true;
        }
        if (updatePeriod < 0)
        {
            return false;
        }
        double now = currentTime();
        if (now >= nextUpdateTime)
        {
            // The next slot is counted from this call, not from the missed slot, so late checks
            // don't queue up extra runs.
            nextUpdateTime = now + updatePeriod;
            return true;
        }
        return false;
    }

    public void setReady()
    {
        // double.MinValue makes the next isReady call return true whatever the time.
        nextUpdateTime = double.MinValue;
    }

    public void reset()
    {
        // Without startReady the first run waits one full period from now; with it, the first
        // check passes.
        nextUpdateTime = startReady ? double.MinValue : currentTime() + updatePeriod;
    }

    private static double currentTime()
    {
        GlobalTimePlanner planner = SingletonEntity<GlobalTimePlanner>.Instance;
        // Battle time is used when a planner exists; otherwise Unity's Time.time is used.
        return planner != null ? planner.battleNowSec() : Time.time;
    }
}
