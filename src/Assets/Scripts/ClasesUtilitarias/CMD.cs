// The commands the client sends to the game server: by number over HTTP (SendCmd), by name over the socket (emitCmd).
namespace GarnoVik.Game
{
    public enum CMD
    {
        // game state
        GetPlayerGameState,
        GetGameStateByTypeAndLevel,
        GetBigMapCellState,
        IdToCell,
        NodeUpdate,
        NodeRemoved,
        Notification,
        ChangeName,
        AddResource,
        BuyResources,
        BuyShield,
        RemoveShield,
        CollectHonor,

        // buildings
        MoveBuilding,
        UnlockBuilding,
        CollectResources,
        BoostBuilding,
        ChangeDefenseArmyTid,

        // army, mana, research
        TrainUnit,
        CancelUnitProduction,
        FinishNowTrainUnit,
        RemoveUnit,
        TrainMana,
        CancelManaProduction,
        FinishNowTrainMana,
        UpgradeUnit,
        FinishNowUpgradeUnit,
        UpgradeSpell,
        FinishNowUpgradeSpell,
        SetSpell,

        // world-map moves
        AllMoves,
        CreateMove,
        CancelMove,
        RecallMove,
        BoostMove,
        FinishNowMove,
        FinishNowMoveBaseColdDownTime,
        CaravanCreated,
        CollectCaravan,

        // battle, scout, replays
        StartScout,
        EndScout,
        StartBattle,
        SpawnUnit,
        CastSpell,
        EndBattle,
        GetReplay,
        SetReplaysState,

        // clans and chat
        CreateClan,
        CheckTagAvailable,
        ChangeClanInfo,
        RequestClanInfo,
        JoinClan,
        LeaveClan,
        ChangeClanRole,
        ChatConnection,
        ChatOpened,
        ChatMessage,

        // debug
        DebugCreateMove,
        DebugQuestStatus,
        DebugAreaQuestStatus,

        // village buildings and obstacles
        BuyBuilding,
        UpgradeBuilding,
        CancelConstruction,
        FinishNowBuilding,
        ClearObstacle,
        CancelClearing,
        FinishNowClearing,

        // items
        OpenItem,
        UseItem,
        DestroyItem,
        UnlockItem
    }
}
