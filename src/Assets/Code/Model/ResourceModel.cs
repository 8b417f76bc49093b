/*
 * Holds resource display data and resolves resource names, EResource values or TIDs to icons, big
 * images and name TIDs. String and EResource inputs are turned into a TID through
 * ResourceManager.EResourceToTID. The level-1 row with that TID is then read, and its sprite name
 * is passed to the GUI sprite cache.
 */
using UnityEngine;
using System;

[Serializable]
public class ResourceModel : BaseModel<ResourceModel>{
	

	public string Name;
	public TID TID;
	public string TIDName;
	public string CollectEffect;
	public string ResourceIconExportName;
	public string StealEffect;
	public bool PremiumCurrency;
	public bool Gold;
	public bool Mana;
	public bool Food;
	public bool Stones;
	public string HudInstanceName;
	public string CapFullTID;
	public int TextRed;
	public int TextGreen;
	public int TextBlue;
	public string BigImage;
	
	
	public static Sprite getResourceIcon(String res) {
		try
		{
			// Names are upper-cased before parsing, so "gold" matches EResource.GOLD; an unknown
			// or null name throws here and is caught below.
			EResource eRes = (EResource)Enum.Parse(typeof(EResource), res.ToUpper());
			return getResourceIcon(ResourceManager.EResourceToTID(eRes));
		}catch (Exception e)
		{
			Debug.Log("resource "+res+" Not found "+e.ToString());
		}
		// This is returned after any failure in parsing or lookup, once the error has been logged.
		return null;
	}

	public static Sprite getBigImage(EResource res) {
		return getBigImage(ResourceManager.EResourceToTID(res));
	}

	public static Sprite getBigImage(TID res) {
		// TID.NONE short-circuits to null before any row lookup.
		if (res == TID.NONE) return null;

		ResourceModel model = getByTID(res, 1);
		Sprite sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(model.BigImage);
		return sprite;
	}

	public static Sprite getResourceIcon(EResource res) {
		return getResourceIcon(ResourceManager.EResourceToTID(res));
	}
	
	public static Sprite getResourceIcon(TID res) {
		if (res == TID.NONE) return null;

		ResourceModel model = getByTID(res, 1);
		Sprite sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(model.ResourceIconExportName);
		return sprite;
	}
	
	public static String getResourceTIDName(EResource res)
	{
		
		// Only gold, food and stones are mapped; any other resource yields an empty string.
		switch (res)
		{
			case EResource.GOLD:
				return getByTID(TID.TID_GOLD, 1).TIDName;
			case EResource.FOOD:
				return getByTID(TID.TID_FOOD, 1).TIDName;
			case EResource.STONES:
				return getByTID(TID.TID_STONES, 1).TIDName;
		}
		return string.Empty;
	}
	
}
