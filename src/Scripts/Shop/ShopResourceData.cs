/*
 * Adapts a `ResourceShopModel` to `IShopElementData`; the model is an offer to fill a share of one
 * resource's capacity. The resource comes from the model's `Resource` name. Reward and visibility
 * are computed on each call from the main player's `ResourceManager`, so they follow the player's
 * current stock and capacity.
 */
using System;
using UnityEngine;

public class ShopResourceData : IShopElementData
{
	private ResourceShopModel _data;

	private ESHOP_TYPE_ELEMNT  _type;
	
	public ShopResourceData(ResourceShopModel data)
	{
		_data = data;
		
		_type = ESHOP_TYPE_ELEMNT.RESOURCE;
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
		return TextModel.findByNameAndReplaceLbs( _data.TIDName);
	}
	
	public Sprite getImage()
	{
		string name =  _data.IconExportName;
		
		Sprite sp = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite( name );
		
		return  sp;
	}

	public float getCost()
	{
		// The capacity percentage itself is returned as the cost.
		return _data.CapacityPercentage;
	}

	public EResource getCostResource()
	{
		throw new NotImplementedException();
	}
	
	public bool needShow()
	{
		EResource  resource = getResourceReward();
		ResourceManager rManager = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
		// Same amount as the partial case in `getReward`: a capacity of 1000 at 10 % gives
		// floor(100.0) = 100. The offer is shown if `Requirements.haveEnoughEmptyResource` passes
		// for that amount, or if it is a 100 % offer whose reward isn't 0.
		int howManyResource = Mathf.FloorToInt(rManager.getMaxValue(resource)* (_data.CapacityPercentage / 100f)) ;
		return Singleton<Requirements>.Instance.haveEnoughEmptyResource(resource, howManyResource)  || (_data.CapacityPercentage == 100 && getReward() != 0);
	}

	public int getReward()
	{
		EResource resource = getResourceReward();
		ResourceManager rManager = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
		
		int reward = 0;
		
		// At 100 % or more, the reward is what fills the store: max 1000 with 400 held gives 600,
		// and a full store gives 0. Below 100 %, it is the floor of that share of capacity,
		// ignoring what is held: 1000 at 25 % gives 250.
		if(_data.CapacityPercentage >= 100)
		{
			reward = rManager.getMaxValue(resource) - rManager.getCurrentValue(resource);
		}
		else
		{
			reward =  Mathf.FloorToInt(rManager.getMaxValue(resource)* (_data.CapacityPercentage / 100f)) ;
		}
		
		return reward;
	}
	
	public EResource getResourceReward()
	{
		// The `Resource` name is upper-cased before it is parsed against the `EResource` names.
		EResource resource = ParseUtils.parseEnum<EResource>( _data.Resource.ToUpper() ,string.Empty);
		return resource;
	}
	
	public Sprite getResourceRewardImage()
	{
		if(string.IsNullOrEmpty(_data.Resource)){
			Debug.Log(_data.Resource);
		}
		return ResourceModel.getResourceIcon(_data.Resource);
	}
	
	public Color getRewardTextColor()
	{
		ResourceModel rModel = null;
		// Text colours are chosen only for FOOD, GOLD and STONES, each from its level 1 resource
		// model and scaled from 0-255 to 0-1.
		if(getResourceReward() == EResource.FOOD)
		{
			 rModel = ResourceModel.getByTID( TID.TID_FOOD, 1);
		}
		else if(getResourceReward() == EResource.GOLD )
		{
			rModel = ResourceModel.getByTID( TID.TID_GOLD, 1);
		}
		else if(getResourceReward() == EResource.STONES )
		{
			rModel = ResourceModel.getByTID( TID.TID_STONES, 1);
		}
		return new Color(rModel.TextRed / 255f, rModel.TextGreen / 255f , rModel.TextBlue / 255f );
	}

	public string getTimeBuiltStr(bool withSpaces = false)
	{
		throw new NotImplementedException();
	}
	
	public double getTimeBuilt()
	{
		throw new NotImplementedException();
	}

	public Sprite getCostResourceImage()
	{
		return ResourceModel.getResourceIcon(TID.TID_GEMS);
	}

	public ICommonModel getCommonModel()
	{
		return _data;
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
