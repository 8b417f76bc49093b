using UnityEngine;

public abstract class GoalComposite : Goal
{
    protected Goal subGoal;

    public GoalComposite(Unit pE, GoalType type)
        : base(pE, type)
    {
    }

    protected GoalResults processSubgoals()
    {
        if(subGoal!=null)
        {
            if (subGoal.isComplete() || subGoal.hasFailed())
            {
                subGoal.terminate();
                subGoal=null;
            }
            else
            {
                return subGoal.process();
            }
        }
        
        return GoalResults.completed;
    }

    protected bool forwardMessageToFrontMostSubgoal(Telegram msg)
    {
        if(subGoal!=null)
        {
            return subGoal.handleMessage(msg);
        }
        
        return false;
    }

    public override void delete()
    {
        removeAllSubgoals();
    }

    public override bool handleMessage(Telegram msg)
    {
        return forwardMessageToFrontMostSubgoal(msg);
    }

    public override void addSubgoal(Goal g)
    {
        if(subGoal!=null)
        {
            subGoal.terminate();
        }

        subGoal=g;
    }

    public void removeAllSubgoals()
    {
        if(subGoal!=null)
        {
            subGoal.terminate();
            subGoal.delete();
            subGoal=null;
        }
    }

    public override void renderAtPos(ref Vector2 pos)
    {
        base.renderAtPos(ref pos);
        pos.x+=10;

        if (subGoal!=null)
        {
            subGoal.renderAtPos(ref pos);
        }

        pos.x-=10;
    }

    public override void render()
    {
        if(subGoal!=null)
        {
            subGoal.render();
        }
    }

    public override void SaveState(GarnoVik.MemStream.TMemoryStream memStream)
    {
       if(subGoal!=null)
        {
            subGoal.SaveState(memStream);
        }
    }

    public override void RestoreState(GarnoVik.MemStream.TMemoryStream memStream)
    {
        if(subGoal!=null)
        {
             subGoal.RestoreState(memStream);
        }
    }

    #if UNITY_EDITOR
    public override void AssertState(GarnoVik.MemStream.TMemoryStream memStream)
    {
        if(subGoal!=null)
        {
             subGoal.AssertState(memStream);
        }
    }
    #endif
}
