// Dialog shown when a battle promotes the player to a new league; OK closes it and lets the waiting screen go on.
using System;

public class GUIPromotionDialog : GUIDialog
{
    public GUILeagueInfo _leagueInfo;

    public event Action onPressOk;

    public override void updateData()
    {
        if (_leagueInfo != null)
        {
            _leagueInfo.init(Singleton<DataPersistent>.Instance.getMainPlayer().getLeagues().getCurrent());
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
