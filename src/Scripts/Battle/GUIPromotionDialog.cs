// Dialog shown when a battle promotes the player to a new league; OK closes it and lets the waiting screen go on.
using System;

public class GUIPromotionDialog : GUIDialog
{
    public GUILeagueInfo _leagueInfo;

    public event Action onPressOk;

    // The battle's end and the attack alert find it among BothGUIManager's other GUI, as "PromotionDialog".
    protected override void Awake()
    {
        base.Awake();
        BothGUIManager.Instance.addGUIElement(this);
    }

    public override void updateData()
    {
        if (_leagueInfo != null)
        {
            _leagueInfo.init(Singleton<DataPersistent>.Instance.getMainPlayer().getLeagues().getPromoted());
        }
    }

    public void clickOk()
    {
        hide();
        if (onPressOk != null)
        {
            onPressOk();
        }
    }
}
