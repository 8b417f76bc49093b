// The main player's league, given by his crowns (LeaguesModel rows), and whether a battle promoted him.
public class Leagues
{
	private bool promoted;
	private LeaguesModel promotedTo;

	public LeaguesModel getCurrent()
	{
		return LeaguesModel.getByCrowns(getCrowns());
	}

	// Called with the crowns a battle leaves the player with, before they are applied.
	public void checkStateChanged(int newCrowns)
	{
		if (LeaguesModel.getByCrowns(newCrowns).MinCrownReq > getCurrent().MinCrownReq)
		{
			promoted = true;
			promotedTo = LeaguesModel.getByCrowns(newCrowns);
		}
	}

	// The league the last promotion reached (the current one if none did).
	public LeaguesModel getPromoted()
	{
		return promotedTo ?? getCurrent();
	}

	// True once per promotion: the caller shows the promotion dialog.
	public bool hasAnyPromoteLeague()
	{
		bool res = promoted;
		promoted = false;
		return res;
	}

	private static int getCrowns()
	{
		return Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns();
	}
}
