// Area spell that hurts (earth quake) or heals (heal) every entity its region triggers on, by the model's unit or building amount.
public class AreaOfEffectSpell : Spell
{
    public AreaOfEffectSpell() : base()
    {
    }

    protected override void onTriggerHandler(BattleMapGameEntity mapGameEntity)
    {
        int amount = mapGameEntity is Building ? spellModel.BuildingDamage : spellModel.UnitDamage;
        if (amount <= 0)
        {
            return;
        }

        MessageType msg = spellModel.TID == TID.TID_SPELL_HEAL ? MessageType.Msg_AddHitPoints : MessageType.Msg_TakeHitPoints;
        Singleton<MessageDispatcher>.Instance.DispatchMsg(0.0f, getID(), mapGameEntity.getID(), msg, amount);
    }
}
