/*
 * Lists the troops used in a battle on the end dialog. updateData walks the battle manager's
 * attack items and builds one prefab element for each unit or squad item. Each element is parented
 * into the UIList, which is then repositioned, so init must run first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;

using TMPro;

public class EndDialogTroopLost : MonoBehaviour
{
	public EndDialogTroopLostElement _unitButtopPrefab;
	private UIList _list;
	private List<SpawnButton> _buttons;
	private SpawnButton _buttonSelected;
	private AttackGUIManager _attackGUIManager;
	
	public void init()
	{
		// Passing true lets the search include inactive children.
		_list = GetComponentInChildren<UIList>(true);
	}

	public void updateData(BattleManager attackMan)
	{
		Transform ins;
		
		IList<AttackItem> itemsForAttack = attackMan.getAttackItems().getItems();
		for(int i = 0; i < itemsForAttack.Count; i++)
		{
			TID type = itemsForAttack[i].getAttackItemTID();
			if(type == TID.TID_ATTACK_ITEM_UNIT || type == TID.TID_ATTACK_ITEM_SQUAD)
			{
				ins = generateButton(itemsForAttack[i]);
				
				ins.SetParent(_list.transform);
				ins.localScale = Vector3.one;
			}
		}
		
		_list.Reposition(true);
	}

	private Transform generateButton(AttackItem itemsForAttack)
	{
		EndDialogTroopLostElement buttonButton = (UnityEngine.Object.Instantiate(this._unitButtopPrefab.gameObject) as GameObject).GetComponent<EndDialogTroopLostElement>();
		buttonButton.updateData(itemsForAttack);
		buttonButton.GetComponent<Button>().onClick = null;
		return buttonButton.transform;
	}
}
