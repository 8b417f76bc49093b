/*
 * Fills one troop entry of the end dialog from an attack item. Units get their icon from the unit
 * model for their TID and level, plus a level label. Squads get their icon from the common model
 * and hide the label. Every item shows its spawn count as "X" followed by the number.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class EndDialogTroopLostElement : MonoBehaviour
{
	public void updateData(AttackItem itemsForAttack)
	{
		TID unitTID = itemsForAttack.getTID();
		int unitLevel = itemsForAttack.getLevel();
		int unitAmount = itemsForAttack.getSpawnCount();

        Sprite icon = null;
        switch (itemsForAttack.getAttackItemTID())
        {
            case TID.TID_ATTACK_ITEM_UNIT:
                icon = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(BaseModel<UnitModel>.getByTID(unitTID, unitLevel).IconExportName);
                transform.Find("Level").GetComponent<TextMeshProUGUI>().text = "LvL " + unitLevel;
                break;
            case TID.TID_ATTACK_ITEM_SQUAD:
                icon = itemsForAttack.getCommonModel().getUISprite();
                transform.Find("Level").GetComponent<TextMeshProUGUI>().enabled = false;
                break;
        }
        transform.Find("UnitImage").GetComponent<Image>().sprite = icon;

		
		transform.Find("Amount").GetComponent<TextMeshProUGUI>().text = "X" + unitAmount;
	}
}
