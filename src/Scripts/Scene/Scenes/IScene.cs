// A scene the SceneManager can load: which scene (TID_SCENE_*), its open mode and whose map it shows.
public interface IScene
{
    TID getTID();
    EScene getOpenMode();
    string getPlayerID();
}
