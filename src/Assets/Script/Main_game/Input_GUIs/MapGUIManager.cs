/*
 * Handles map-screen GUI actions; returnToHome asks the SceneManager singleton to load the main
 * player's game state.
 */
using UnityEngine;

public class MapGUIManager : Singleton<MapGUIManager>
{
    public void returnToHome()
    {
        Singleton<SceneManager>.Instance.loadMainPlayerGameState();
    }

    public void returnToOccupyHome()
    {
        
    }

    public void returnToScoutVillage()
    {

    }
}
