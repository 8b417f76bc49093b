// Tutorial steps under the name GameStateVP400 uses; the steps themselves are TutorialDirector.State.
public static class STutorial_TYPE
{
    public const TutorialDirector.State INITIAL = TutorialDirector.State.battle;
}
