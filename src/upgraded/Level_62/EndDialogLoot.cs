/*
 * Fills the loot section of the end-of-battle dialog from a BattleInfo. Each resource counter
 * found under this transform gets its reward and per-star bonus text and is reparented into the
 * UIList. The crown counter shows the main player's crown change, and up to three treasure slots
 * show chests. Counters that do not apply are hidden instead of moved, and the list is then laid
 * out and resized.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

using TMPro;
using C5;

public class EndDialogLoot : MonoBehaviour
{

	/// <summary>
	/// Set by init. updateData reparents counters into it, so init must run first or those calls
	/// throw.
	/// </summary>
	private UIList _list;

	public void init()
	{
		_list = transform.Find ("List").GetComponent<UIList>();
	}

	public void updateData(BattleInfo battleInfo)
	{
		Transform counter = this.transform.Find("GoldCounter");

		int value,extraBonusReward;
		
		if(counter != null)
		{
			value = battleInfo.getCurResourceReward(EResource.GOLD);
            extraBonusReward = battleInfo.getCurExtraLootPerStarReward(EResource.GOLD);
			counter.Find("Text").GetComponent<TextMeshProUGUI>().text = value.ToString();
			counter.transform.SetParent(_list.transform);
			counter.Find("BonusText").GetComponent<TextMeshProUGUI>().text = "+" + extraBonusReward.ToString();
		}

		counter = this.transform.Find ("FoodCounter");
		
		if(counter != null)
		{
			value = battleInfo.getCurResourceReward(EResource.FOOD);
			extraBonusReward = battleInfo.getCurExtraLootPerStarReward(EResource.FOOD);
            counter.Find("Text").GetComponent<TextMeshProUGUI>().text = value.ToString();
			counter.transform.SetParent(_list.transform);
			counter.Find("BonusText").GetComponent<TextMeshProUGUI>().text = "+" + extraBonusReward.ToString();
		}

		counter = this.transform.Find ("StoneCounter");
		// The stone counter is hidden when the battle map has no stone storage and there is no
		// per-star stone bonus. Otherwise it is filled like gold and food.
		if (BattleMap.Instance.getAllBuidingsByType (TID.TID_BUILDING_STONE_STORAGE).Count <= 0
            && battleInfo.getCurExtraLootPerStarReward(EResource.STONES) <= 0)
        {
			counter.gameObject.SetActive (false);
		}
        else
        if (counter != null)
        {
			value = battleInfo.getCurResourceReward (EResource.STONES);
            extraBonusReward = battleInfo.getCurExtraLootPerStarReward(EResource.STONES);
            counter.Find ("Text").GetComponent<TextMeshProUGUI> ().text = value.ToString();
			counter.transform.SetParent (_list.transform);
			counter.Find("BonusText").GetComponent<TextMeshProUGUI>().text = "+" + extraBonusReward.ToString();
		}

		counter = this.transform.Find ("CrownCounter");
		if (counter != null) {
			BigMapNodeInfo bigMapNodeInfo = BigMap.Instance.getLastVisitedNodeInfo ();
			// Crowns are not shown for PVE nodes or during the tutorial.
			if (bigMapNodeInfo.model.isPVE() || GameInfo.Instance.playingTutorial) {
				counter.gameObject.SetActive (false);
			} else {
				int currentStars = battleInfo.getCurStars ();
				int myCurrentCrowns = DataPersistent.Instance.getMainPlayer().getPlayerInfo().getCrowns();
				int otherCurrentCrowns = DataPersistent.Instance.getOtherPlayer ().getPlayerInfo ().getCrowns ();
				BigMapNodeModel currentBattleNodeModel = BaseModel<BigMapNodeModel>.getByTID (DataPersistent.Instance.getOtherPlayer().getPlayerInfo().getType(), 1);

				int newMyCrowns, newOtherCrowns;
                BattleUtils.calculateCrownsAfterBattle(currentBattleNodeModel, myCurrentCrowns, otherCurrentCrowns, currentStars, out newMyCrowns, out newOtherCrowns);
				// Only the main player's difference is shown. For example, 120 crowns before and
				// 112 after gives "-8", and a gain of 5 gives "+5".
				var crownBalance = newMyCrowns - myCurrentCrowns;
				var sign = crownBalance >= 0 ? "+" : string.Empty;


                counter.Find("Text").GetComponent<TextMeshProUGUI>().text = sign + crownBalance.ToString();
				counter.transform.SetParent(_list.transform);
			}
		}
		
		Transform chestCounter = null;
		int amount = 1;
		IDictionary<ChestModel, int> chestList = battleInfo.getCurTreasures();
		int posInList = 1;
		// Chests fill TreasureCounter01, 02 and 03 in dictionary order. A chest with amount 0
		// still advances posInList, so its slot is neither filled, moved nor hidden.
		foreach(KeyValuePair<ChestModel, int> kv in chestList)
		{
			chestCounter = this.transform.Find("TreasureCounter0"+posInList);
			if(chestCounter != null)
			{
                amount = kv.Value;
                if (amount > 0) {
                    Sprite icon = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(kv.Key.InCardImage);
                    chestCounter.Find("Symbol").GetComponent<Image>().sprite = icon;
                    chestCounter.Find("Text").GetComponent<TextMeshProUGUI>().text = "X" + amount.ToString();

                    KeyValuePair<string, string> levelPair = new KeyValuePair<string, string>("<level>", kv.Key.Level.ToString());
                    string levelString = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI,levelPair);
                    chestCounter.Find("Level").GetComponent<TextMeshProUGUI>().text = levelString;

                    chestCounter.transform.SetParent(_list.transform);
                }

            }
            posInList++;
		}
		// Slots past the last chest are hidden. With two chests posInList ends at 3, so only
		// TreasureCounter03 is hidden; with three or more, nothing is.
		if (posInList <= 3) 
		{
			for(;posInList <= 3;posInList++)
			{
                chestCounter = this.transform.Find("TreasureCounter0" + posInList);
                if (chestCounter != null)
                {
                    chestCounter.gameObject.SetActive(false);
                }
			}
		}

        // The width is read before Reposition and passed to resize with 0. The height is then
        // grown by 50 units on top of what resize produced.
        var originalWith = _list.GetComponent<RectTransform>().sizeDelta.x;
        this._list.Reposition(false);
        this._list.resize(originalWith,0);
        this._list.GetComponent<RectTransform>().sizeDelta = this._list.GetComponent<RectTransform>().sizeDelta + (Vector2.up * 50);
    }
	/// <summary>
	/// Returns the element at zero-based position pos in enumeration order, or null when pos is at
	/// or beyond the count. For example, pos 1 of {A, B, C} gives B, and a negative pos gives the
	/// first element.
	/// </summary>
	private ChestModel getChestModel(int pos, ICollection<ChestModel> chestModels)
	{
		int i = 0;
		foreach(ChestModel chestModel in chestModels)
		{
			if(i >= pos)
			{
				return chestModel;
			}
			i++;
		}
		return null;
	}
}
