/*
 * Fills one payout row's rank and amount labels from a model and tints its background to mark
 * selection.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIHonorPayoutInfo : MonoBehaviour
{
	public void init(HonorPayoutModel model)
	{
		TextMeshProUGUI text = this.transform.Find( "Pos" ).GetComponent<TextMeshProUGUI>();
		int from = model.RankFrom;
		int to = model.RankTo;
		// A single-rank row shows one number: 5 to 5 gives "5", while 4 to 10 gives "4-10".
		if (from == to)
		{
			text.text = from.ToString( );
		}
		else 
		{
			text.text = from + "-" + to;
		}
		
		text = this.transform.Find( "HonorAmount" ).GetComponent<TextMeshProUGUI>();
		text.text = model.HonorPayout.ToString();
	}
	
	public void updateData(bool selected = false)
	{
		// Gray marks the selected row, white the rest.
		if (selected)
		{
			this.transform.Find( "BG" ).GetComponent< Image >().color = Color.gray;
		}
		else 
		{
			this.transform.Find( "BG" ).GetComponent< Image >().color = Color.white;
		}
	}
}
