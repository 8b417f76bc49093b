/*
 * Front for game-state JSON and for loading-progress events. Each load or get call builds a new
 * GameStateVP400 with this manager and hands the work to it. loadBigMapNodes also passes a start
 * index, a count and the BigMap instance. The public on... methods raise the matching event, so
 * listeners can follow the start and end of the map, buildings, environment, units and hero
 * equipment, plus player info and replays.
 */
using UnityEngine;

public class JSONManager : Singleton<JSONManager>
{
    /// <summary>
    /// Shared parameterless signature for every loading event below.
    /// </summary>
    public delegate void Loading();

    public event Loading OnMapStartLoading;
    public event Loading OnMapWasLoaded;

    public event Loading OnBuildingsStartLoading;
    public event Loading OnBuildingsWereLoaded;

    public event Loading OnEnvStartLoading;
    public event Loading OnEnvWereLoaded;

    public event Loading OnUnitsStartLoading;
    public event Loading OnUnitsWereLoaded;

    public event Loading OnPlayerInfoWasLoaded;
    public event Loading OnReplaysWereLoaded;

    public event Loading OnHeroEquipmentStartLoading;
    public event Loading OnHeroEquipmentWereLoaded;

    public void loadPlayerGameState(SimpleJSON.JSONNode gameState)
    {
        // A fresh GameStateVP400 is created per call, so no parsing state is kept between calls on
        // this manager.
        new GameStateVP400(this).loadPlayerGameState(gameState);
    }

    public SimpleJSON.JSONNode getPlayerGameState(Player player)
    {
        return new GameStateVP400(this).getPlayerGameState(player);
    }

    public void loadBigMapNodes(SimpleJSON.JSONNode bigMapCellState, int startIndx, int count)
    {
        // Loads count nodes beginning at startIndx from bigMapCellState into BigMap.instance.
        new GameStateVP400(this).loadBigMapNodesState(bigMapCellState, startIndx, count, BigMap.instance);
    }

    public SimpleJSON.JSONNode getBigMapCellIDState(int cellID)
    {
        return new GameStateVP400(this).getBigMapCellIDState(cellID);
    }

    /// <summary>
    /// Each raiser checks for subscribers first; with none the event field is null and the call
    /// does nothing instead of throwing.
    /// </summary>
    public void onMapStartLoading()
    {
        if (OnMapStartLoading != null)
        {
            OnMapStartLoading();
        }
    }

    public void onMapWasLoaded()
    {
        if (OnMapWasLoaded != null)
        {
            OnMapWasLoaded();
        }
    }

    public void onBuildingsStartLoading()
    {
        if (OnBuildingsStartLoading != null)
        {
            OnBuildingsStartLoading();
        }
    }

    public void onBuildingsWereLoaded()
    {
        if (OnBuildingsWereLoaded != null)
        {
            OnBuildingsWereLoaded();
        }
    }

    public void onEnvStartLoading()
    {
        if (OnEnvStartLoading != null)
        {
            OnEnvStartLoading();
        }
    }

    public void onEnvWereLoaded()
    {
        if (OnEnvWereLoaded != null)
        {
            OnEnvWereLoaded();
        }
    }

    public void onUnitsStartLoading()
    {
        if (OnUnitsStartLoading != null)
        {
            OnUnitsStartLoading();
        }
    }

    public void onUnitsWereLoaded()
    {
        if (OnUnitsWereLoaded != null)
        {
            OnUnitsWereLoaded();
        }
    }

    public void onHeroEquipmentStartLoading()
    {
        if (OnHeroEquipmentStartLoading != null)
        {
            OnHeroEquipmentStartLoading();
        }
    }

    public void onHeroEquipmentWereLoaded()
    {
        if (OnHeroEquipmentWereLoaded != null)
        {
            OnHeroEquipmentWereLoaded();
        }
    }

    public void onPlayerInfoWasLoaded()
    {
        if (OnPlayerInfoWasLoaded != null)
        {
            OnPlayerInfoWasLoaded();
        }
    }

    public void onReplaysWereLoaded()
    {
        if (OnReplaysWereLoaded != null)
        {
            OnReplaysWereLoaded();
        }
    }
}
