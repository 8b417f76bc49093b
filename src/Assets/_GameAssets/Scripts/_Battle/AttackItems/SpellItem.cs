// A spell of the deploy bar: cast as long as the attacker's mana pays its cost.
public class SpellItem : AttackItem
{
    private readonly SpellModel _model;

    public SpellItem(SpellModel model) : base(0, 0)
    {
        _model = model;
    }

    // As read back from a replay.
    public SpellItem(int startCount, int spawnCount, SpellModel model) : base(startCount, spawnCount)
    {
        _model = model;
    }

    public override TID getAttackItemTID()
    {
        return TID.TID_ATTACK_ITEM_SPELL;
    }

    public override ICommonModel getCommonModel()
    {
        return _model;
    }

    public SpellModel getSpellModel()
    {
        return _model;
    }

    public int getManaCost()
    {
        return _model.ManaCost;
    }

    // How many more casts the mana left pays for.
    public override int getRemainingCount()
    {
        if (_owner == null)
        {
            return base.getRemainingCount();
        }
        return _model.ManaCost > 0 ? _owner.getCurrentMana() / _model.ManaCost : int.MaxValue;
    }

    public override bool isMoreThanZero()
    {
        return _owner != null ? _owner.getCurrentMana() > 0 : base.isMoreThanZero();
    }

    public override bool canSpawn()
    {
        return _owner != null ? _owner.getCurrentMana() >= _model.ManaCost : base.canSpawn();
    }
}
