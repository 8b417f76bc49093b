/*
 * Timed state that freezes a unit: enter saves the unit's status, marks it sleeping, clears its
 * target, makes it static and tints it translucent blue. execute counts down and switches to
 * UnitNormalState at zero. exit restores the saved status, movement and white colour.
 */
using UnityEngine;

public class UnitSleepState : UnitState
{
    private float seconds;
    private BattleMapGameEntity.Status prevState;
    private Color color;

    public UnitSleepState(float seconds)
    {
        this.seconds = seconds; 
    }
    public override void enter(Unit entity)
    {
		this.prevState = entity.state;
		entity.setSleep ();
        entity.getTargetSys().clearTarget();
        entity.becomeStatic(true);
        entity.getAnimSys().setColor(new Color(0f, 0f, 1f, 0.5f));
        color = Color.white;
    }
    public override void execute(Unit entity, float dt)
    { 
	 	this.seconds -= dt; 
		if(seconds <= 0f){
            entity.FSM.changeState(UnitNormalState.Instance);
		} 
    }
    public override void exit(Unit entity)
    {
        entity.state = prevState; 
        entity.becomeStatic(false);
        entity.getAnimSys().setColor(color);
    }
    /// <summary>
    /// Replaces the status that exit will restore, for callers that change the unit's status while
    /// it sleeps.
    /// </summary>
    public void setNewPrevState(BattleMapGameEntity.Status state)
    {
        prevState = state; 
    }
    /// <summary>
    /// Messages are not handled while asleep.
    /// </summary>
    public override bool onMessage(Unit agent, Telegram msg)
    {
        return false;
    }
}
