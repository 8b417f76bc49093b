using System.Collections.Generic;

// The clan's support army: one flag that, once placed, lets out all its unit stacks (see ClanFlagSpawner).
public class SquadItem : AttackItem
{
    private static SquadItemModel s_model;

    private readonly IList<UnitItem> _unitItems;

    public SquadItem(IList<UnitItem> unitItems, int numFlags = 1) : base(numFlags, 0)
    {
        _unitItems = unitItems;
    }

    public override TID getAttackItemTID()
    {
        return TID.TID_ATTACK_ITEM_SQUAD;
    }

    public override ICommonModel getCommonModel()
    {
        if (s_model == null)
        {
            s_model = new SquadItemModel();
        }
        return s_model;
    }

    public override TID getTID()
    {
        return TID.TID_ATTACK_ITEM_SQUAD;
    }

    public override int getLevel()
    {
        return 0;
    }

    public IList<UnitItem> getUnitItems()
    {
        return _unitItems;
    }
}
