/*
 * Atomic goal that stops the unit's steering and completes after a countdown of game seconds,
 * which each process call decrements by Time.deltaTime.
 */
using UnityEngine;

public class GoalWait : Goal
{
    private float seconds;

    public GoalWait()
        : base(null, GoalType.goal_wait)
    {
    }

    /// <summary>
    /// With the default of float.MaxValue the countdown never reaches zero, because subtracting one
    /// frame's delta leaves that value unchanged, so the goal never completes by itself.
    /// </summary>
    public GoalWait init(Unit pUnit, float sec=float.MaxValue)
    {
        this.owner = pUnit;
        status = GoalResults.inactive;
        this.seconds = sec;
        return this;
    }

    public void set(float seconds)
    {
        this.seconds=seconds;
    }

    public override void activate ()
    {
        owner.getSteering().moveToOff();
        status = GoalResults.active;
    }

    public override GoalResults process()
    {
        activateIfInactive();

        seconds -= Time.deltaTime;

        if (seconds <= 0)
        {
            status = GoalResults.completed;
        }

        return status;
    }

    public override void terminate()
    {
        owner.getSteering().isMoveToOn();
    }
}
