// A trap placed on the battle map (village/defender side): spring state, place and model.
using UnityEngine;

public class Trap : BattleMapGameEntity
{
    public TrapModel trapModel;

    public virtual bool init(BattleMap world, TrapModel trapModel, Team team, Point cell, int id, bool triggered)
    {
        init(id, world);
        this.trapModel = trapModel;
        this.team = team;
        setBounds(trapModel.Width, trapModel.Height, trapModel.Width, trapModel.Height);
        setCell(cell);
        updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
        updateCenter();
        boundingRadius = Mathf.Max(trapModel.Width, trapModel.Height) * 0.275f;
        state = triggered ? Status.trapTriggered : Status.alive;
        return true;
    }

    public override Vector2 getCenter()
    {
        return center;
    }

    public override ICommonModel getCommonModel()
    {
        return trapModel;
    }

    public override ICommonEffectModel getCommonEffectModel()
    {
        return trapModel;
    }

    public override void entityLevelUp()
    {
        trapModel = (TrapModel)trapModel.getNextLevel();
    }

    public override void destroy()
    {
        state = Status.destroyed;
    }
}
