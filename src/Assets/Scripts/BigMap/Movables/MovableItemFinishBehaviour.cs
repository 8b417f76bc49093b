/*
 * Applies the end of a march to game state. Creating an instance at once marks the item
 * ToBeDestroyed with a removal time MOVABLE_ITEM_PAST_DEAD_ZONE_SEC ahead, hides the item and its
 * step line, and drops selection and camera follow, so it must only be constructed once the march
 * is over. moveCanceled and moveArrivedDestination then act by move type, but only in the village,
 * or on the big map with the main player's battle map cached. They return attack or support units
 * to the main player's systems, relocate a base node on the graph, or play a caravan sound.
 */
using UnityEngine;

public class MovableItemFinishBehaviour {

	/// <summary>
	/// Seconds a hidden item lingers before MovableItem.update removes it.
	/// </summary>
	public const byte MOVABLE_ITEM_PAST_DEAD_ZONE_SEC = 10;

    private MovableItem movableItem;

	public MovableItemFinishBehaviour (MovableItem movableItem){
        this.movableItem = movableItem;
        toBeDestroyed ();
	}

	private void toBeDestroyed()
    {
        this.movableItem.moveInfo.moveState = BigMapMoveInfo.MoveState.ToBeDestroyed;
        // completeTime is reused as the removal deadline that MovableItem.update checks.
        this.movableItem.moveInfo.completeTime = GlobalTimePlanner.Instance.nowSec() + MOVABLE_ITEM_PAST_DEAD_ZONE_SEC;
        this.movableItem.gameObject.SetActive(false);
        this.movableItem.getMovableItemLine().gameObject.SetActive(false);


        // A selected item would otherwise stay followed by the camera and held in the touch
        // selection after it is hidden.
        if (movableItem.isSelected())
        {
            var touchCameraInertiaTest = (Camera.main.GetComponent(typeof(TouchCameraInertiaTest))) as TouchCameraInertiaTest;
            if (touchCameraInertiaTest.isFollowing())
            {
                touchCameraInertiaTest.stopFollow();
            }
            TouchController.Instance.getTouchOnBigMap ().removeMoveSelection (movableItem.moveInfo.moveID);
        }
    }

    /// <summary>
    /// Army and support cancels both use the attack path with canceled true, which returns units
    /// whether or not they reached home. Base cancels remove the destination node, and resource
    /// cancels do nothing.
    /// </summary>
    public void moveCanceled(){
        var moveInfo = movableItem.moveInfo;

        // Outside these scenes no game state is touched.
        if (SceneManager.Instance.isVillage() ||
            (SceneManager.Instance.isBigMapScene() &&
             SceneManager.Instance.isMainPlayerBattleMapSceneCached()))
        {

            switch (moveInfo.moveTID)
            {
                case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
                case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
                    var attackMoveInfo = (BigMapUnitMoveInfo) moveInfo;
                    updateUnitsForAttackFrom(attackMoveInfo, true);
                    break;
                case TID.TID_BIG_MAP_MOVABLE_BASE:
                    doCancel();
                    break;
                case TID.TID_BIG_MAP_MOVABLE_RESOURCE:
                    break;
            }
        }
    }

	public void moveArrivedDestination ()
    {
        var moveInfo = movableItem.moveInfo;
        if (SceneManager.Instance.isVillage() ||
            (SceneManager.Instance.isBigMapScene() &&
             SceneManager.Instance.isMainPlayerBattleMapSceneCached()))
        {

            switch (moveInfo.moveTID)
            {
                case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
                    var attackMoveInfo = (BigMapUnitMoveInfo) moveInfo;
                    updateUnitsForAttackFrom(attackMoveInfo);
                    break;

                case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
                    var supportMoveInfo = (BigMapUnitMoveInfo) moveInfo;
                    updateUnitsForSupportFrom(supportMoveInfo);
                    break;

                case TID.TID_BIG_MAP_MOVABLE_BASE:
                    var baseMoveInfo = (BigMapUnitMoveInfo)moveInfo;
                    updateMoveBaseFrom(baseMoveInfo);
                    break;

                case TID.TID_BIG_MAP_MOVABLE_RESOURCE:
                    if (moveInfo.isMainPlayer())
                        BattleMap.Instance.addEffectAndPlay("Caravan Arrived");
                    break;
            }
        }
	}

    /// <summary>
    /// Acts only when the destination's sector is loaded, converting the destination cell to
    /// sector-grid space and then to a sector index to check this.
    /// </summary>
    private void doCancel() {
        var bigMap = BigMap.Instance;
        BigMapMoveInfo moveInfo = movableItem.moveInfo;
        
        Point sectorCell = moveInfo.dest.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
        int sectorIndx = sectorCell.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);
        bool sectorLoaded = bigMap.getBigMapRefresh().areTheseCellsLoaded(sectorIndx);

        if(sectorLoaded) {
            var nodeInfo = bigMap.getGraph().getNodeInfo(moveInfo.dest);
            if (nodeInfo != null) {
                bigMap.getGraph().removeRepresentationOrDestroyNode(nodeInfo.ID, true);
            }
        }
    }

	/// <summary>
	/// Only for the main player, and only once the units are back at the owner's base or the move
	/// is canceled.
	/// </summary>
	private void updateUnitsForAttackFrom(BigMapUnitMoveInfo attackMoveInfo, bool canceled = false)
	{
        if (attackMoveInfo.isMainPlayer()) {
            if (attackMoveInfo.arrivedAtOwnerBase() || canceled) {
                var attackSys = DataPersistent.Instance.getMainPlayer().getAttackSys();
                var unitIter = attackMoveInfo.army.getIterator();
                while (unitIter.hasNext()) {
                    var unitP = (UnitProfiles.UnitP)unitIter.next();

                    // Survivors are the carried count minus the dead of the same tid and level.
                    // For example, 10 units with 3 dead instantiates 7, and if dead reaches or
                    // exceeds the count none are made.
                    var count = unitP.count;

                    if (attackMoveInfo.armyDead != null) {
                        var deadSoldiers = attackMoveInfo.armyDead.getUnitPrototype(unitP.tid, unitP.level);
                        if (deadSoldiers != null) { count -= deadSoldiers.count; }
                    }

                    while (count-- > 0) {
                        attackSys.instantiateUnit(AdminID.getNextValidID(), unitP.tid, unitP.level, -1);
                    }
                }
                // The dead list is cleared after use so a later call starts from full counts.
                if (attackMoveInfo.armyDead != null) { attackMoveInfo.armyDead.clear(); }
                attackSys.updatePoblation();
                if (attackMoveInfo.supportArmy == null) { return; }
                // Surviving support units are gathered into one UnitProfiles and handed to the
                // support system in a single call, unless the supportArmyDead flag is set.
                if (!attackMoveInfo.supportArmyDead) {
                    var soldiers = new UnitProfiles();
                    var supportSys = DataPersistent.Instance.getMainPlayer().getSupportSys();
                    var unitPrototypes = attackMoveInfo.supportArmy.getUnitPrototypes();
                    for (var i = unitPrototypes.Count; i-- > 0;) {
                        var it = unitPrototypes[i];
                        var count = it.count;
                        soldiers.addUnits(it.tid, it.level, count);
                    }
                    supportSys.instantiateUnit(soldiers, -1);
                }
            }
        }
	}

	/// <summary>
	/// At the owner's own base, support units return one by one into the attack system. Arriving
	/// elsewhere only recalculates population, and for other players nothing changes locally.
	/// </summary>
	private void updateUnitsForSupportFrom(BigMapUnitMoveInfo supportMoveInfo)
	{
        if (supportMoveInfo.isMainPlayer()) {
            var attackSys = DataPersistent.Instance.getMainPlayer().getAttackSys();
            if (supportMoveInfo.arrivedAtOwnerBase()) {
                var unitIter = supportMoveInfo.supportArmy.getIterator();
                while (unitIter.hasNext()) {
                    var unitP = (UnitProfiles.UnitP)unitIter.next();
                    var count = unitP.count;
                    while (count-- > 0) {
                        attackSys.instantiateUnit(AdminID.getNextValidID(), unitP.tid, unitP.level, -1);
                    }
                }
            } else {
                //This comes up when the supporter units arrive at another player's base
                attackSys.updatePoblation();
            }
        } else {
            Debug.Log("[OTHER PLAYER] the server will create the support caravan for me!");
        }
	}

	/// <summary>
	/// The main player's map cell moves to the destination before any graph change, even if neither
	/// sector is loaded.
	/// </summary>
	private void updateMoveBaseFrom (BigMapUnitMoveInfo moveInfo)
	{
        var bigMap = BigMap.Instance;

        Point sectorCell = moveInfo.dest.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
        int sectorIndx = sectorCell.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);
        bool destSectorLoaded = bigMap.getBigMapRefresh().areTheseCellsLoaded(sectorIndx);

        Point sectorCellOrig = moveInfo.origin.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
        int sectorIndxOrig = sectorCellOrig.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);
        bool originSectorLoaded = bigMap.getBigMapRefresh().areTheseCellsLoaded(sectorIndxOrig);

		var isMainPlayer = moveInfo.isMainPlayer();
		if (isMainPlayer) 
		{
            var playerInfo = DataPersistent.Instance.getMainPlayer().getPlayerInfo();
            playerInfo.setMapCell(moveInfo.dest);
        }

        // With the destination loaded, a flag node there is removed, then the base node is found:
        // from the origin cell (removing its representation there), else by player ID. An unloaded
        // origin makes the main player build a fresh node from player data, and other players stop
        // here.
        if(destSectorLoaded) {
            var destinationNode = bigMap.getGraph().getNodeInfo(moveInfo.dest);

            if (destinationNode != null &&
                destinationNode.model.TID == TID.TID_BIG_MAP_NODE_FLAG) {
                bigMap.getGraph().removeRepresentationOrDestroyNode(
                    destinationNode.ID, true);
            }

            BigMapNodeInfo bigMapNodeInfo = null;

            if (originSectorLoaded) {
                bigMapNodeInfo = bigMap.getGraph().getNodeInfo(moveInfo.origin);
                if (bigMapNodeInfo != null) {
                    bigMap.getGraph().removeRepresentationOrDestroyNode(
                        bigMapNodeInfo.ID, true);
                } else {
                    bigMapNodeInfo = bigMap.getGraph().getNodeInfo(
                        moveInfo.playerID);
                }
            } else if (isMainPlayer) {
                var playerInfo = DataPersistent.Instance.getMainPlayer().getPlayerInfo();
                bigMapNodeInfo = new BigMapNodeInfo();
                bigMapNodeInfo.ID = moveInfo.playerID;
                bigMapNodeInfo.playerName = moveInfo.name;
                bigMapNodeInfo.model = BigMapNodeModel.getByTID(playerInfo.getType(), playerInfo.getPlayerLevel());
                bigMapNodeInfo.crowns = playerInfo.getCrowns();
                // Marks the rebuilt node online until 120 seconds from now.
                bigMapNodeInfo.online = GlobalTimePlanner.Instance.nowSec() + 120;
                bigMapNodeInfo.shieldCompleteTime = playerInfo.getShieldCT();
            } else { return; }

            if (bigMapNodeInfo == null) { return; }

            bigMapNodeInfo.cell = moveInfo.dest;

            // Updates the node at the destination cell, and adds a new node if no node could be
            // updated there.
            bool success = bigMap.getGraph().updateNodeByCell(
                moveInfo.dest, bigMapNodeInfo);

            if (!success) {
                bigMap.createAndAddBigMapNode(bigMapNodeInfo);
            }
        } else if (originSectorLoaded) {
            var nodeInfo = bigMap.getGraph().getNodeInfo(moveInfo.playerID);
            bigMap.getGraph().removeRepresentationOrDestroyNode(
                moveInfo.playerID, true);
        }
    }
}
