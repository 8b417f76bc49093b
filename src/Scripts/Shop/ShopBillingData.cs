/*
 * Adapts a `BillingShopModel` to `IShopElementData` for a gem pack priced in real money. The name
 * and icon come from the model's text and icon keys, the cost is its USD value, and the reward is
 * its diamond count, shown with the gem icon and gem text colour.
 */
using System;
using UnityEngine;

public class ShopBillingData : IShopElementData
{
	private ESHOP_TYPE_ELEMNT  _type;
	
	private BillingShopModel _data;
	
	public ShopBillingData(BillingShopModel data)
	{
		_data = data;
		
		_type = ESHOP_TYPE_ELEMNT.BILLING;
	}
	
	public ESHOP_TYPE_ELEMNT getType()
	{
		return _type;
	}
	
	public TID getTID()
	{
		return _data.TID;
	}
	
	public string getName()
	{
		return TextModel.findByNameAndReplaceLbs(_data.TIDName);
	}
	
	public Sprite getImage()
	{
		string name =  _data.IconExportName;

		Sprite sp = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite( name );

		return sp;
	}
	
	public float getCost()
	{
		// USD is returned as the cost, and `GUIShopBillingElement` prints it with two decimals.
		return _data.USD;
	}

	public EResource getCostResource()
	{
		EResource resource = ParseUtils.parseEnum<EResource>( EResource.GEMS.ToString() , string.Empty);
		return resource;
	}
	
	public Sprite getCostResourceImage()
	{
		return ResourceModel.getResourceIcon(TID.TID_GEMS);
	}
	
	public int getReward()
	{
		int reward = _data.Diamonds;
		return reward;
	}

	public Color getRewardTextColor()
	{
		ResourceModel rModel = ResourceModel.getByTID( TID.TID_GEMS, 1);
		// The gem resource model stores its text colour as 0-255 channels, scaled here to Unity's
		// 0-1 range. For example, 255 becomes 1 and 128 about 0.502.
		return new Color(rModel.TextRed / 255f, rModel.TextGreen / 255f , rModel.TextBlue / 255f );
	}
	
	public EResource getResourceReward()
	{
		EResource resource = EResource.GEMS;
		return resource;
	}
	
	public Sprite getResourceRewardImage()
	{
		return ResourceModel.getResourceIcon(TID.TID_GEMS);
	}
	
	public string getTimeBuiltStr(bool withSpaces = false)
	{
		throw new NotImplementedException();
	}
	
	public double getTimeBuilt()
	{
		throw new NotImplementedException();
	}

	public ICommonModel getCommonModel()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Billing packs are always listed, unlike resource offers, whose `needShow` depends on the
	/// player's free capacity.
	/// </summary>
	public bool needShow()
	{
		return true;
	}
	
	public string getDescription()
	{
		throw new NotImplementedException();
	}
	
	public int getExp()
	{
		throw new NotImplementedException();
	}
	
	public string getCostResourceText()
	{
		throw new NotImplementedException();
	}
	
	public float getCost2()
	{
		throw new NotImplementedException();
	}
	
	public EResource getCostResource2()
	{
		throw new NotImplementedException();
	}
	
	public Sprite getCostResourceImage2()
	{
		throw new NotImplementedException();
	}
	
	public string getCostResourceText2()
	{
		throw new NotImplementedException();
	}
}
