using UnityEngine;
using GarnoVik.MemStream;

public enum GoalResults
{
    active,
    inactive,
    completed,
    failed
}

public enum GoalType
{
    goal_think,
    goal_wait,
    goal_traverse_edge,
    goal_follow_path,
    goal_follow_path_checking_to_attack,
    goal_break_down_and_follow_path,
    goal_move_to_position,
    goal_move_to_cell,
    goal_move_to_house_building,
    goal_move_to_army_camp,
    goal_move_inside_army_camp,
    goal_move_close_to_target,
    goal_work_on_entity,
    goal_attack_target,
    goal_detect_building,
    goal_end_battle,
    goal_wait_until_wall_destroyed,
    goal_affected_by_spell,
    goal_affected_by_move_to_area_spell,
    goal_affected_by_attack_building_spell
}

public abstract class Goal
{
    protected Unit owner;
    protected GoalResults status;
    protected GoalType type;

    public Goal(Unit pE, GoalType type)
    {
        owner = pE;
        this.type = type;
        status = GoalResults.inactive;
    }

    public abstract void activate();

    public abstract GoalResults process();

    public abstract void terminate();

    public virtual bool handleMessage(Telegram msg)
    {
        return false;
    }

    public virtual void addSubgoal(Goal g)
    {
        throw new System.InvalidOperationException("Cannot add goals to atomic goals");
    }

    public virtual void delete()
    {
    }

    public virtual void render()
    {
    }

    public virtual void renderAtPos(ref Vector2 pos)
    {
        pos.y += 15;
        GUI.color = statusColor();
        GUI.Label(new Rect(pos.x, pos.y, 250, 20), type.ToString());
        GUI.color = Color.white;
    }

    public virtual void SaveState(TMemoryStream memStream)
    {
        memStream.WriteInt((int)status);
    }

    public virtual void RestoreState(TMemoryStream memStream)
    {
        status = (GoalResults)memStream.ReadInt();
    }

    #if UNITY_EDITOR
    public virtual void AssertState(TMemoryStream memStream)
    {
        memStream.LogAssertValue((int)status, "Goal::" + type + "::Status", GarnoVik.Replay.MediaReplay.sb);
    }
    #endif

    protected void activateIfInactive()
    {
        if (isInactive())
        {
            activate();
        }
    }

    protected void reactivateIfFailed()
    {
        if (hasFailed())
        {
            status = GoalResults.inactive;
        }
    }

    public bool isComplete()
    {
        return status == GoalResults.completed;
    }

    public bool isActive()
    {
        return status == GoalResults.active;
    }

    public bool isInactive()
    {
        return status == GoalResults.inactive;
    }

    public bool hasFailed()
    {
        return status == GoalResults.failed;
    }

    public GoalType getType()
    {
        return type;
    }

    private Color statusColor()
    {
        switch (status)
        {
            case GoalResults.completed:
                return Color.green;
            case GoalResults.failed:
                return Color.red;
            case GoalResults.inactive:
                return Color.blue;
            default:
                return Color.yellow;
        }
    }
}
