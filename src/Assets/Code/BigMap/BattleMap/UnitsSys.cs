// Base of the main player's unit groups that march on the big map (AttackSys, SupportSys, ScoutSys, MoveBaseSys): the units at home and the move that is out.
using System.Collections.Generic;
using UnityEngine;
using GarnoVik.Game;

public class UnitsSys
{
    /// <summary>
    /// The kind of move, used both for travel durations and when the move controller creates moves.
    /// </summary>
    protected TID moveTID;
    protected UnitProfiles unitsInVillage;
    /// <summary>
    /// The group's current move. It is null before the first move and is replaced each time a move
    /// is sent or recalled.
    /// </summary>
    protected BigMapUnitMoveInfo moveInfo;

    public UnitsSys(TID moveTID)
    {
        this.moveTID = moveTID;
        unitsInVillage = new UnitProfiles();
    }

    public BigMapUnitMoveInfo getMoveInfo()
    {
        return moveInfo;
    }

    public void setBigMapMoveInfo(BigMapUnitMoveInfo moveInfo)
    {
        this.moveInfo = moveInfo;
    }

    public UnitProfiles getUnitProfiles()
    {
        return unitsInVillage;
    }

    public IIterator getCurUnitsIter()
    {
        return unitsInVillage.getIterator();
    }

    public int getUnitsCount()
    {
        return unitsInVillage.getUnitCount();
    }

    public virtual int getHousingSpaceAllUnits()
    {
        return unitsInVillage.getHousingSpace();
    }

    // The group is home when no move is out, or the last one has ended (arrived home or cancelled).
    public bool isAtMyBase()
    {
        return moveInfo == null || moveInfo.moveState == BigMapMoveInfo.MoveState.ToBeDestroyed;
    }

    // The army stays at the destination while the battle is played.
    public void setMovementToStandBy()
    {
        if (moveInfo != null)
        {
            moveInfo.moveState = BigMapMoveInfo.MoveState.StandBy;
        }
    }

    public void removeAnyUnits(UnitProfiles unitProfiles)
    {
        IList<UnitProfiles.UnitP> unitPrototypes = unitProfiles.getUnitPrototypes();
        // Each prototype's tid, level and count go through the virtual overload, so a subclass's
        // override applies to every entry.
        int i = unitPrototypes.Count;
        while (i-- > 0)
        {
            removeAnyUnits(unitPrototypes[i].tid, unitPrototypes[i].level, unitPrototypes[i].count);
        }
    }

    public virtual void removeAnyUnits(TID tid, int level, int removeCount)
    {
        UnitProfiles.UnitP unitP = unitsInVillage.getUnitPrototype(tid, level);
        if (unitP == null || removeCount <= 0)
        {
            return;
        }
        // Removes no more than are at home. For example, asking for 8 with 5 at home removes 5. An
        // unknown tid and level, or a count of zero or less, removes nothing.
        unitsInVillage.removeUnits(tid, level, Mathf.Min(removeCount, unitP.count));
    }

    public virtual void clearUnitsThatAreInVillage()
    {
        unitsInVillage.clear();
    }

    // Sends the given units from the player's base to the node; the move becomes this group's move.
    protected MovableItem sendUnitsToDest(string nodeDestinationID, UnitProfiles army, UnitProfiles supportArmy, BigMapMoveInfo.Action actionOnComplete)
    {
        BigMapNodeInfo destNode = Singleton<BigMap>.Instance.getGraph().getNodeInfo(nodeDestinationID);
        if (destNode == null)
        {
            // An unknown node creates no move and leaves moveInfo as it was.
            return null;
        }
        Player.PlayerInfo playerInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo();
        Point origin = playerInfo.getMapCell();
        // The move gets clones of the armies rather than the profiles passed in.
        UnitProfiles armyCopy = army != null ? army.clone() : null;
        UnitProfiles supportCopy = supportArmy != null ? supportArmy.clone() : null;
        // The housing space of both armies sets the travel duration; a null army counts as 0.
        int hs = (armyCopy != null ? armyCopy.getHousingSpace() : 0) + (supportCopy != null ? supportCopy.getHousingSpace() : 0);

        double completeTime = SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + BigMapExtensions.getDuration(moveTID, origin, destNode.cell, hs);
        if (actionOnComplete == BigMapMoveInfo.Action.WaitThenReturn)
        {
            // The waiting time is added on top of the travel time. For example, now 1000 s, travel
            // 300 s and a wait of 60 s give a completeTime of 1360.
            completeTime += BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_WAIT_SEC", 1).FloatValue;
        }

        MovableItem item = Singleton<BigMap>.Instance.getMoveController().createAndRegisterUnitMove(
            AdminID.getNextValidID(), moveTID, playerInfo.getPlayerName(), playerInfo.getPlayerID(),
            playerInfo.getPlayerID(), nodeDestinationID, origin, destNode.cell,
            BigMapMoveInfo.Action.ReadyToSend, actionOnComplete, completeTime, armyCopy, supportCopy, true);
        // The cast expects the controller to build a BigMapUnitMoveInfo for unit moves. The group
        // then follows this new move.
        moveInfo = (BigMapUnitMoveInfo)item.getMoveInfo();
        // The server is told only after the move is registered locally.
        GarnoVik.Game.Client.emitCmd(CMD.CreateMove, GameStateVP400.getBigMapMoveInfoAsJSON(moveInfo));
        return item;
    }

    // Turns the move that is out back home from where it is now. False when there is nothing to bring back.
    public bool sendUnitMoveToMyBase(ref MovableItem outItem, BigMapMoveInfo.Action actionOnStart, BigMapMoveInfo.Action actionOnComplete)
    {
        if (isAtMyBase() || moveInfo.comingBack)
        {
            // outItem is left as it was when there is nothing out or the move is already coming
            // back.
            return false;
        }
        MoveController moveController = Singleton<BigMap>.Instance.getMoveController();
        Player.PlayerInfo playerInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo();
        Point baseCell = playerInfo.getMapCell();

        // where the units are now: at the destination, or part of the way there
        Point from = moveInfo.dest;
        if (moveInfo.moveState == BigMapMoveInfo.MoveState.GoToDest && moveInfo.durationMove > 0)
        {
            float done = Mathf.Clamp01(moveInfo.getNormalizedDone());
            Point delta = moveInfo.dest - moveInfo.origin;
            // Interpolates along the straight line by the share of time done. For example, origin
            // (0,0), dest (10,4) and half done give (5,2). A move on standby, or one with no
            // duration, starts back from dest.
            from = moveInfo.origin + new Point(Mathf.RoundToInt(delta.x * done), Mathf.RoundToInt(delta.y * done));
        }

        // The old info is kept because moveInfo is replaced below, and the old item is destroyed
        // before the return move is made.
        BigMapUnitMoveInfo old = moveInfo;
        MovableItem oldItem = moveController.getMovableItemOfMoveInfo(old);
        if (oldItem != null)
        {
            moveController.removeAndDestroyMovableItem(oldItem);
        }

        int hs = old.getHousingSpace();
        double completeTime = SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + BigMapExtensions.getDuration(moveTID, from, baseCell, hs);
        // The old node ID and the player's ID swap places compared with sendUnitsToDest, matching
        // the reversed direction. The old armies are passed on without cloning.
        outItem = moveController.createAndRegisterUnitMove(
            AdminID.getNextValidID(), moveTID, playerInfo.getPlayerName(), playerInfo.getPlayerID(),
            old.nodeDestinationID, playerInfo.getPlayerID(), from, baseCell,
            actionOnStart, actionOnComplete, completeTime, old.army, old.supportArmy);
        moveInfo = (BigMapUnitMoveInfo)outItem.getMoveInfo();
        // Losses from the outward trip carry over to the return move.
        moveInfo.armyDead = old.armyDead;
        moveInfo.supportArmyDead = old.supportArmyDead;
        GarnoVik.Game.Client.emitCmd(CMD.RecallMove, GameStateVP400.getBigMapMoveInfoAsJSON(moveInfo));
        return true;
    }

    protected virtual bool cancelMove()
    {
        if (moveInfo == null)
        {
            return false;
        }
        // The controller's result decides whether doCancel tells the server.
        return Singleton<BigMap>.Instance.getMoveController().cancelMove(moveInfo.moveID);
    }

    public void doCancel()
    {
        if (cancelMove())
        {
            // The server gets the move ID as JSON of the form {"i":"<moveID>"}.
            GarnoVik.Game.Client.emitCmd(CMD.CancelMove, "{\"i\":\"" + moveInfo.moveID + "\"}");
        }
    }

    // Pays gems for the time left and ends the move now.
    public void doFinishNow()
    {
        if (isAtMyBase())
        {
            return;
        }
        // The gem price comes from the seconds left before completeTime. Because of &&,
        // finishNowMove runs only after spendGems returns true.
        float remainingSec = (float)SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(moveInfo.completeTime);
        if (GUIManager.Instance.spendGems(GlobalsModel.getGemsForTime(remainingSec))
            && Singleton<BigMap>.Instance.getMoveController().finishNowMove(moveInfo.moveID))
        {
            GarnoVik.Game.Client.emitCmd(CMD.FinishNowMove, "{\"i\":\"" + moveInfo.moveID + "\"}");
        }
    }
}
