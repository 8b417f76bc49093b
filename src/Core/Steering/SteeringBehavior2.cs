/*
 * Moves its unit in a straight line over a fixed time, from where it stood at moveTo to the
 * destination, as the batch updater calls update. Progress is elapsed time over duration, clamped
 * to 0..1, and the position is a linear blend at that progress. Callers poll isDone or
 * isInMiddleWay to decide when to start the next edge. The saved state covers the flag and the
 * timing only.
 */
using UnityEngine;
using GarnoVik.MemStream;

// Moves a unit along a straight segment in a given time (one path edge at a time).
public class SteeringBehavior2
{
    /// <summary>
    /// An inner edge of 2 s counts as done after 1.9 s.
    /// </summary>
    private const float NEXT_EDGE_TOLERANCE = 0.95f;

    private Unit owner;
    private bool moveToOn;
    private Vector2 from;
    private Vector2 destination;
    private float duration;
    private float elapsed;

    public SteeringBehavior2(Unit owner)
    {
        this.owner = owner;
    }

    public void init(Unit owner)
    {
        this.owner = owner;
        moveToOn = false;
        elapsed = 0f;
        duration = 0f;
    }

    public void scheduleUpdate()
    {
        Singleton<BattleBatchUpdate>.Instance.getSteeringBBU().register(this);
    }

    public void finalize()
    {
        moveToOn = false;
        if (Singleton<BattleBatchUpdate>.Instance != null)
        {
            Singleton<BattleBatchUpdate>.Instance.getSteeringBBU().unRegister(this);
        }
    }

    public void moveTo(float timeToArrive, Vector2 destination)
    {
        // The start is taken from the unit's current position, so a new edge begins wherever the
        // last one stopped.
        from = owner.getPos();
        this.destination = destination;
        duration = timeToArrive;
        elapsed = 0f;
        moveToOn = true;
        owner.face(from, destination);
    }

    public void moveToOff()
    {
        moveToOn = false;
    }

    public bool isMoveToOn()
    {
        return moveToOn;
    }

    public bool isInMiddleWay()
    {
        return progress() >= 0.5f;
    }

    // The last edge of a path must be walked to its end; inner edges hand over a little earlier.
    public bool isDone(bool lastEdge)
    {
        // The last edge needs full progress of 1, an inner edge 0.95.
        return progress() >= (lastEdge ? 1f : NEXT_EDGE_TOLERANCE);
    }

    public void update(float dt)
    {
        if (!moveToOn)
        {
            return;
        }
        // elapsed keeps growing past duration; progress clamps it, so the unit stays at the
        // destination until moveToOff.
        elapsed += dt;
        owner.setPos(Vector2.Lerp(from, destination, progress()));
    }

    private float progress()
    {
        // A zero duration counts as arrived, so the unit lands on the destination at the next
        // update.
        return duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
    }

    /// <summary>
    /// The start and destination are not written, so a restored state continues between the points
    /// this object already holds.
    /// </summary>
    public void SaveState(TMemoryStream memStream)
    {
        memStream.WriteBoolean(moveToOn);
        memStream.WriteFloat(elapsed);
        memStream.WriteFloat(duration);
    }

    public void RestoreState(TMemoryStream memStream)
    {
        // Reads in the order SaveState writes: flag, elapsed, duration.
        moveToOn = memStream.ReadBool();
        elapsed = memStream.ReadFloat();
        duration = memStream.ReadFloat();
    }

    public void AssertState(TMemoryStream memStream)
    {
        memStream.LogAssertValue(moveToOn, "SteeringBehavior2::moveToOn");
        memStream.LogAssertValue(elapsed, "SteeringBehavior2::elapsed");
        memStream.LogAssertValue(duration, "SteeringBehavior2::duration");
    }
}
