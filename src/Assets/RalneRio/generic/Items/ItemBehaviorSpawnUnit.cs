/*
 * Summons a fixed number of units into the player's army. canUse compares the housing the units
 * need (HousingSpace times UnitCount) with the free population, useItem creates each unit under a
 * fresh ID and records the IDs, and loadFromJson restores that ID list from saved data. The
 * success and failure texts fill <count>, <current> (the unit's name) and <level> from the item
 * model and the unit model.
 */
using System.Collections.Generic;

// Behaviour of an item that summons UnitCount units of SummonUnit (level UnitLevel) into the player's army.
// Using it needs free housing space; the new units' IDs are the affected entities.
public class ItemBehaviorSpawnUnit : IItemBehavior
{
    private List<int> _unitIDs = new List<int>();

    public override bool canUse()
    {
        ResourceManager resources = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        // Free space is maximum minus current population; with a maximum of 200 and 185 in use, 15
        // are free, so 3 units of HousingSpace 5 (cost 15) still fit, while a fourth unit would
        // not.
        int freeSpace = resources.getMaxValue(EResource.POBLATION) - resources.getCurrentValue(EResource.POBLATION);
        return getCategoryCost() <= freeSpace;
    }

    public override bool useItem()
    {
        UnitModel unitModel = getUnitModel();
        AttackSys attackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();
        // Cleared first so the affected IDs list only the units from this use and not those of an
        // earlier one.
        _unitIDs.Clear();
        for (int i = 0; i < _model.UnitCount; i++)
        {
            int unitID = AdminID.getNextValidID();
            attackSys.instantiateUnit(unitID, unitModel.TID, _model.UnitLevel);
            _unitIDs.Add(unitID);
        }
        // Records the housing this use took, computed as getCategoryCost does.
        _lastCost = getCategoryCost();
        return true;
    }

    public override string getUseSuccessfulText()
    {
        return TextModel.findByNameAndReplaceLbs(TID.TID_ITEM_SPAWN_UNIT_SUCCESSFUL, getTextParams());
    }

    public override string getCannotUseText()
    {
        return TextModel.findByNameAndReplaceLbs(TID.TID_ITEM_SPAWN_UNIT_FAIL, getTextParams());
    }

    public override IList<int> getAffectedEntitiesID()
    {
        return _unitIDs;
    }

    public override bool loadFromJson(IList<int> affectEntitiesIDs, double completeTime)
    {
        // A new list built from the saved IDs, so later changes to the passed list don't alter the
        // stored ones.
        _unitIDs = new List<int>(affectEntitiesIDs);
        return true;
    }

    // The housing space the summoned units take.
    public override int getCategoryCost()
    {
        return getUnitModel().HousingSpace * _model.UnitCount;
    }

    private UnitModel getUnitModel()
    {
        return UnitModel.FindByName(_model.SummonUnit, _model.UnitLevel);
    }

    private KeyValuePair<string, string>[] getTextParams()
    {
        UnitModel unitModel = getUnitModel();
        return new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("<count>", _model.UnitCount.ToString()),
            new KeyValuePair<string, string>("<current>", TextModel.findByNameAndReplaceLbs(unitModel.getNameTID())),
            new KeyValuePair<string, string>("<level>", _model.UnitLevel.ToString()),
        };
    }
}
