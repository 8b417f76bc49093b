/*
 * Adapts a `ShieldModel` to `IShopElementData` for a shield bought with gems. Name and icon come
 * from the model, the description is a fixed shop text, and the shield's duration is exposed
 * through the build-time members.
 */
using System;
using UnityEngine;

public class ShopShieldData : IShopElementData
{
	private ShieldModel _data;

	private ESHOP_TYPE_ELEMNT  _type;
	
	public ShopShieldData(ShieldModel data)
	{

		_data = data;

		_type = ESHOP_TYPE_ELEMNT.SHIELD;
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
		return TextModel.findByNameAndReplaceLbs(_data.InfoName);
	}

	public Color getRewardTextColor()
	{
		return Color.white;
	}

	public string getDescription()
	{
		return TextModel.findByNameAndReplaceLbs( TID.TID_SHOP_SHIELD_TEXT );
	}
	
	public Sprite getImage()
	{
		Sprite sp = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(_data.IconExportName);

		return sp;
	}
	
	public string getTimeBuiltStr(bool withSpaces = false)
	{
		return TimeUtils.getTimeString( this.getTimeBuilt(), withSpaces ); 
	}
	
	public double getTimeBuilt()
	{
		// Converts the duration from hours to seconds for `TimeUtils`; for example, a `TimeH` of 2
		// gives 7200.
		return _data.TimeH * 3600;
	}

	public float getCost()
	{
		// Gem price. `getCostResource` is fixed to GEMS, and `getCostResourceImage` uses that to
		// pick the gem icon.
		return _data.Gems;
	}

	public EResource getCostResource()
	{
		return EResource.GEMS;
	}

	public Sprite getCostResourceImage()
	{
		return ResourceModel.getResourceIcon( this.getCostResource() );
	}

	public int getReward()
	{
		throw new NotImplementedException();
	}

	public EResource getResourceReward()
	{
		throw new NotImplementedException();
	}

	public Sprite getResourceRewardImage()
	{
		throw new NotImplementedException();
	}

	public bool needShow()
	{
		return true;
	}

	public ICommonModel getCommonModel()
	{
		return _data;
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
