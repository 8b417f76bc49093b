// Test attack of a battle map (GUIDebugMenu): sends an army from the main player to the node, opens the attack, and comes back.
public class BattleMapScenesFlow
{
    /// <summary>
    /// Set by goTo and reopened as a village by comeFrom; before any goTo it is null.
    /// </summary>
    private string comingFromID;

    public void goTo(string targetID, string comingFromID, UnitProfiles army, int initialMana)
    {
        this.comingFromID = comingFromID;

        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        Player.PlayerInfo playerInfo = player.getPlayerInfo();
        BigMap bigMap = Singleton<BigMap>.Instance;

        Point origin = playerInfo.getMapCell();
        BigMapNodeInfo target = bigMap.getLastVisitedNodeInfo();
        // Without a last visited node, the army is sent to the player's own cell.
        Point destination = target != null ? target.cell : origin;

        // The move is sent at once, starting now, and waits before it returns. Its move info is
        // handed to the attack system right after.
        MovableItem moveItem = bigMap.getMoveController().createAndRegisterUnitMove(
            AdminID.getNextValidID(), TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY, playerInfo.getPlayerName(),
            playerInfo.getPlayerID(), playerInfo.getPlayerID(), targetID, origin, destination,
            BigMapMoveInfo.Action.SendInmediate, BigMapMoveInfo.Action.WaitThenReturn,
            SingletonEntity<GlobalTimePlanner>.Instance.nowSec(), army, null);
        player.getAttackSys().setBigMapMoveInfo((BigMapUnitMoveInfo)moveItem.getMoveInfo());

        ResourceManager resources = player.getResourceM();
        // Maximum and current mana both become initialMana, so the attack starts with full mana.
        resources.setMaxValue(EResource.MANA, initialMana);
        resources.setCurrentValue(EResource.MANA, initialMana);

        Singleton<SceneManager>.Instance.loadScene(new BattleMapScene(targetID, EScene.Attack));
    }

    public void comeFrom()
    {
        Singleton<SceneManager>.Instance.loadScene(new BattleMapScene(comingFromID, EScene.Village));
    }
}
