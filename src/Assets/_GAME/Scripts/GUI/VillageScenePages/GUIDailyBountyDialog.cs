// The daily quest's dialog under the name the daily quest button opens it by (GUIManager.Dialogs.DailyBountyDialog):
// GUIQuestInfoVillageScene, with its claim and destroy buttons.
public class GUIDailyBountyDialog : GUIQuestInfoVillageScene
{
}
