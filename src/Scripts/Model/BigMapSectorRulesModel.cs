/// <summary>
/// Holds one row of big-map sector rules and answers movement questions from it. getSectorRuleModel
/// turns a big-map cell into a sector cell, reads that sector's TID from the area template and
/// fetches the level-1 row for it. The level-range, attack and area-group checks then work on rows
/// found that way.
/// </summary>
[System.Serializable]
public class BigMapSectorRulesModel : BaseModel<BigMapSectorRulesModel>
{
	public string Name;
	public TID TID;
	public int MoveToMinLevel;
	public int MoveToMaxLevel;
	public string CurrentAreasReq;
	public int LocatePlayerMinLevel;
	public bool BeInSectorToAttack;
	public bool IsVolcano;
	public string AreaGroup;
	public int FireTeleportMinPlayerLevel;
	public string Action;

	public BigMapSectorRulesModel () {}

	public static BigMapSectorRulesModel getSectorRuleModel(Point bmCell) {
        // The cell is converted from BIG_MAP_GRID_SPACE to BIG_MAP_SECTOR_GRID_SPACE first,
        // because the area template is read at the converted point.
        Point point = bmCell.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
        TID tid = (TID)Singleton<BigMap>.Instance.getScrollController().getBigMapAreaTmpl().getValue(point.x, point.y);
        BigMapSectorRulesModel model = BigMapSectorRulesModel.getByTID(tid, 1);
        return model;
	}

	public bool canOperate(int plevel){
		// Both bounds are inclusive. With MoveToMinLevel 5 and MoveToMaxLevel 10, levels 5 and 10
		// pass and 11 fails.
		return MoveToMinLevel <= plevel && plevel <= MoveToMaxLevel ;
	}

	public bool allowOperate(){
		// A value of -1 in either bound column marks the range as disabled.
		return MoveToMinLevel != -1 && MoveToMaxLevel != -1;
	}

	public bool canOperate(BigMapSectorRulesModel other){
		// True only when neither this sector nor the other one has BeInSectorToAttack set.
		return !BeInSectorToAttack && !other.BeInSectorToAttack;
	}

	public static bool isMovingToDifferentAreaGroup(Point oCell, Point dCell){

        BigMapSectorRulesModel oRuleModel = BigMapSectorRulesModel.getSectorRuleModel (oCell);
        BigMapSectorRulesModel dRuleModel = BigMapSectorRulesModel.getSectorRuleModel (dCell);

        // Each cell costs one rule lookup. String.Equals compares the AreaGroup values ordinally
        // and case-sensitively, and a null origin AreaGroup throws here.
        return !oRuleModel.AreaGroup.Equals(dRuleModel.AreaGroup);
	}

}
