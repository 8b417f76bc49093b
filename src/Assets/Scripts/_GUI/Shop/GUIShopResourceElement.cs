/*
 * Card for a resource pack: shows the reward amount, icon and colour. Its gem price comes from the
 * same GlobalsModel call that GUIShop.clickInResource charges, so the shown price matches the
 * charge.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIShopResourceElement : GUIShopElement
{
	private Image _rewardImage;
	private TextMeshProUGUI _rewardText;

	public override void init ()
	{
		base.init ();
		_rewardImage = transform.Find("Content/Reward/RewardImage").GetComponent<Image>();
		_rewardText = transform.Find("Content/Reward").GetComponent<TextMeshProUGUI>();
	}

	public override void updateData (IShopElementData info)
	{
		base.updateData (info);
		_rewardImage.sprite = info.getResourceRewardImage();
		_costResourceImage.sprite = info.getCostResourceImage();
		int amount = info.getReward();
		_rewardText.text = amount.ToString();
		_rewardText.color = info.getRewardTextColor();

		int price = GlobalsModel.getGemsForResource(amount, false);
		_costTextButton.text = price.ToString();
		_image.SetNativeSize ();
	}
}
