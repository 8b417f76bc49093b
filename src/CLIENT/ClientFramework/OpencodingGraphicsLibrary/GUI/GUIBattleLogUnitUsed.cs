/*
 * Fills one icon in the battle log's unit or spell list from an attack item's type and model.
 * Spells show only the background sprite, with the rest hidden. Units show sprite, level and
 * count, and squads show sprite and count without a level. Other types leave the prefab as it is.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Design gui.
/// GUIElement attached to GUIBattleLogUnitUsed.
/// </summary>
public class GUIBattleLogUnitUsed : MonoBehaviour
{
	// Use this for initialization
	public void init (TID atkItemTID, ICommonModel model, int count) 
	{	
		switch(atkItemTID) 
		{
			case TID.TID_ATTACK_ITEM_SPELL:
				transform.Find("BG").GetComponent<Image>().sprite = model.getUISprite();
				transform.Find("UnitUsed").gameObject.SetActive(false);
				transform.Find("Level").gameObject.SetActive(false);
				transform.Find("downImage").gameObject.SetActive(false);
				transform.Find("Amount").gameObject.SetActive(false);
				break;
			case TID.TID_ATTACK_ITEM_UNIT:
				transform.Find("UnitUsed").GetComponent<Image>().sprite = model.getUISprite();
				transform.Find("Level").GetComponent<TextMeshProUGUI>().text = model.getLevel().ToString();
				// A count of 3 is shown as "X3".
				transform.Find("Amount").GetComponent<TextMeshProUGUI>().text = "X" + count;
				break;
			case TID.TID_ATTACK_ITEM_SQUAD:
				transform.Find("UnitUsed").GetComponent<Image>().sprite = model.getUISprite();
				transform.Find("Level").gameObject.SetActive(false);
				transform.Find("Amount").GetComponent<TextMeshProUGUI>().text = "X" + count;
				break;
			default:
				break;
		}
	}
}
