// A stack of one kind of unit, pre-spawned off screen with the given ids and dropped one by one.
public class UnitItem : AttackItem
{
    private readonly int[] _unitIDs;
    private readonly UnitModel _model;

    public UnitItem(int[] unitIDs, UnitModel model) : base(unitIDs.Length, 0)
    {
        _unitIDs = unitIDs;
        _model = model;
    }

    // As read back from a replay: counts only, no units behind them.
    public UnitItem(int startCount, int spawnCount, UnitModel model) : base(startCount, spawnCount)
    {
        _unitIDs = new int[0];
        _model = model;
    }

    public override TID getAttackItemTID()
    {
        return TID.TID_ATTACK_ITEM_UNIT;
    }

    public override ICommonModel getCommonModel()
    {
        return _model;
    }

    public UnitModel getUnitModel()
    {
        return _model;
    }

    // Id of the next unit to drop, -1 when none is left.
    public int getNextId()
    {
        return _spawnCount < _unitIDs.Length ? _unitIDs[_spawnCount] : -1;
    }
}
