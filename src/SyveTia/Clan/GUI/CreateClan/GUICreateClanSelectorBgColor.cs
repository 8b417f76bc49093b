/*
 * Fills a five-child carousel with clan flag colours, the middle child showing the current one. On
 * each step newIndex recolours the child that finishMove moves to the other end, using the colour
 * two places from the new index.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUICreateClanSelectorBgColor : GUICreateClanSelector
{
	private int createdElements = 5;

	//--------------------------------------------------
	public override void initElements(int initialIndex = 1, bool disableButtons = false)
    {
		base.initElements(initialIndex, disableButtons);

		_totalElements = ClanFlagModel.getAllColors().Count;

		int index;
		for (int i = 0; i < createdElements; i++)
		{
			// C# % keeps the sign, so zero or less gets total added: with 8 colours and index 1
			// the children show 7, 8, 1, 2, 3.
			index = (_currentIndex - 2 + i) % _totalElements;
			index = index <= 0 ? _totalElements + index : index;
			_listObjects.GetChild(i).GetComponent<Image>().color = ClanFlagModel.getColor(index);

		}
	}
	//--------------------------------------------------
	public override void newIndex(bool left)
	{
		int index;
		if (left)
		{
			index = (_currentIndex - 2) % _totalElements;
			index = index <= 0 ? _totalElements + index : index;
			_listObjects.GetChild(createdElements-1).GetComponent<Image>().color = ClanFlagModel.getColor(index);

		}
		else
		{
			index = (_currentIndex + 2) % _totalElements;
			index = index == 0 ? _totalElements : index;
			_listObjects.GetChild(0).GetComponent<Image>().color = ClanFlagModel.getColor(index);
		}
		base.newIndex(left);
	}
}
