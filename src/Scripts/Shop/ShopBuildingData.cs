/*
 * Adapts a building or trap model to `IShopElementData`. Identity, text, both costs, XP and build
 * time pass straight through from the model, and the sprite is looked up in the buildings atlas by
 * export name.
 */
using System;
using UnityEngine;

public class ShopBuildingData : IShopElementData
{

	private ICommonModel _commonModel;
	
	private ESHOP_TYPE_ELEMNT  _type;
	
	public ShopBuildingData(ICommonModel data)
	{
		_commonModel = data;

		_type = ESHOP_TYPE_ELEMNT.BUILDING;
	}
	
	public ESHOP_TYPE_ELEMNT getType()
	{
		return _type;
	}
	
	public TID getTID()
	{
		return _commonModel.getTID();
	}

	public string getName()
	{
		return _commonModel.getName();
	}

	public Color getRewardTextColor()
	{
		return Color.white;
	}

	public string getDescription()
	{
		return _commonModel.getDescription();
	}
	
	public Sprite getImage()
	{
		Sprite sp = null;
		
		string atlasName = "FullAtlas/buildings_and_misc";
		
		// Unlike the other shop entries, which use `getGUISprite`, the sprite comes from the
		// "FullAtlas/buildings_and_misc" atlas by the model's export name.
		sp = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName( _commonModel.getExportName() , atlasName);
		
		return sp;
	}
	
	public string getTimeBuiltStr(bool withSpaces = false)
	{
		// Build time is the model's total upgrade seconds, formatted by `TimeUtils`.
		// `GUIShopBuildingElement` shows it in its footer.
		return TimeUtils.getTimeString( this.getTimeBuilt(), withSpaces ); 
	}
	
	public double getTimeBuilt()
	{
		return _commonModel.getTotalUpgradeInSec();
	}

	public float getCost()
	{
		return _commonModel.getCost();
	}
	
	public EResource getCostResource()
	{
		return _commonModel.getResourceCost();
	}
	
	public Sprite getCostResourceImage()
	{
		return ResourceModel.getResourceIcon(_commonModel.getResourceCost() );
	}

	public float getCost2()
	{
		// `GUIShopBuildingElement` shows the second cost row only when this is above 0.
		return _commonModel.getCost2();
	}

	public EResource getCostResource2()
	{
		return _commonModel.getResourceCost2();
	}
	
	public Sprite getCostResourceImage2()
	{
		return ResourceModel.getResourceIcon(_commonModel.getResourceCost2() );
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
		return _commonModel;
	}

	public int getExp()
	{
		// Construction XP, shown as the building card's XP text.
		return _commonModel.getConstructionXP();
	}
	
	public string getCostResourceText()
	{
		throw new NotImplementedException();
	}

	public string getCostResourceText2()
	{
		throw new NotImplementedException();
	}

}
