// Goes home first (the battle map must hold the main player's village), then opens the world map.
public class BattleMapThenBigMapLoader : SceneLoader
{
    private IScene bigMapScene;

    public BattleMapThenBigMapLoader(SceneManager sceneManager, IScene battleMapScene, IScene bigMapScene) : base(sceneManager, battleMapScene)
    {
        this.bigMapScene = bigMapScene;
    }

    public override void load()
    {
        sceneManager.OnPostLoadingScene += onBattleMapLoaded;
        sceneManager.loadScene(scene);
    }

    // Raised once the battle map is loaded and SceneManager has left its loading state.
    private void onBattleMapLoaded(IScene loadedScene)
    {
        sceneManager.OnPostLoadingScene -= onBattleMapLoaded;
        sceneManager.loadScene(bigMapScene);
    }
}
