/*
 * Shows a gem purchase entry in the shop. `init` caches the reward image, reward text and currency
 * text found under the element's transform, and `updateData`, which needs `init` to have run
 * first, fills them from an `IShopElementData`.
 */
using UnityEngine;

using UnityEngine.UI;
using TMPro;


public class GUIShopBillingElement : GUIShopElement 
{
	private Image _rewardImage;
	
	private TextMeshProUGUI _rewardText;

	private TextMeshProUGUI _costResourceText;
	
	public override void init()
	{
		base.init();
		
		_rewardImage = base.transform.Find("Content/Reward/RewardImage").GetComponent<Image>();
		
		_rewardText = base.transform.Find("Content/Reward").GetComponent<TextMeshProUGUI>();

		_costResourceText = base.transform.Find("Footer/Resources/ResourceImage").GetComponent<TextMeshProUGUI>();
	}
	
	public override void updateData(IShopElementData info)
	{
		base.updateData(info);
		 
		_rewardImage.sprite = info.getResourceRewardImage();
		
		int reward = info.getReward();
		
		_rewardText.text = reward.ToString();

		_rewardText.color = info.getRewardTextColor();

		_costResourceText.text = info.getCostResourceText();

		// The "#0.00" format always prints two decimals, so a cost of 4.5 shows as "4.50" and 0.99
		// as "0.99".
		_costTextButton.text = info.getCost().ToString("#0.00");

		_image.SetNativeSize();
	}
}
