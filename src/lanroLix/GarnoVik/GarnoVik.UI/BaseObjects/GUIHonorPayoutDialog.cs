/*
 * Payout table dialog. On wake it builds one info row per payout model into a scroll list, keyed
 * by model. setLastLeague stores a leaderboard position, and each refresh highlights the row whose
 * model covers it and clears the previous one. Hiding scrolls back to the top.
 */
using System.Collections.Generic;
using System.Security.Principal;
using UnityEngine;
using UnityEngine.UI;

public class GUIHonorPayoutDialog : GUIDialog
{
	//Public vars
	public GUIHonorPayoutInfo _prefabHonotPayoutInfo;
	
	//Private vars
	UIList _list;
	private HonorPayoutModel _lastRank;
	private Dictionary<HonorPayoutModel, GUIHonorPayoutInfo> _honorPayouts;
	private int _lastLeaderBoardPos;
	
	protected override void Awake( )
	{
		base.Awake( );
		_list = this.transform.Find("Dialog/Content/Bot/Scroll/UIList").GetComponent< UIList >();
		generateRankPayoutInfo( );
	}
	
	public void generateRankPayoutInfo()
	{
		_honorPayouts = new Dictionary<HonorPayoutModel, GUIHonorPayoutInfo>();
		
		GUIHonorPayoutInfo newObj;
		foreach(HonorPayoutModel model in HonorPayoutModel.getAllExcelRows())
		{
			newObj = Instantiate(_prefabHonotPayoutInfo);
			newObj.init(model);
			// Dictionary.Add throws if the same model appears twice.
			_honorPayouts.Add(model, newObj);
			newObj.transform.SetParent(_list.transform);
			newObj.transform.localScale = Vector3.one;
		}
		// Layout runs once, after all rows are parented.
		_list.Reposition();
		_list.resize();
	}
	
	public override void updateData( )
	{
		updateLeagueInfo();
	}
	
	public void updateLeagueInfo()
	{
		HonorPayoutModel rank = HonorPayoutModel.getHonorPayout(_lastLeaderBoardPos);
		// Rows are touched only when the rank changes; before setLastLeague is called, the
		// position is 0.
		if (rank != _lastRank)
		{
			if (_lastRank != null)
			{
				_honorPayouts[_lastRank].updateData(false);
			}
			_lastRank = rank;
			
			_honorPayouts[_lastRank].updateData(true);
		}
	}
	
	public override void hide()
	{
		base.hide();
		// In a ScrollRect, 1 is the top of the vertical range.
		_list.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
	}
	
	public void setLastLeague(int lastLeaderBoardPos)
	{
		_lastLeaderBoardPos = lastLeaderBoardPos;
	}
}
