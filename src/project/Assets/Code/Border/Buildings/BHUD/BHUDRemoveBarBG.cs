/*
 * Background for the removal bar, tinted _defaultColor and placed above the building center with
 * the same height formula as the name label. For example, total.y 4 puts it one tile height above
 * the center, plus _offsetYPosition. show needs a bound entity, and walls are hidden with
 * forceHide instead of base.hide.
 */
using UnityEngine;

public class BHUDRemoveBarBG : BHUD
{
	public Color _defaultColor = Color.white;
	
	public override void init()
	{
		base.init ();
		
		gameObject.GetComponent <UnityEngine.UI.Image>().color = _defaultColor;
		
		setPositionInMiddleTop();

		show();
	}
	
	public override void setPositionInMiddleTop()
	{
		Point total 				= _bmEntity.getCommonModel().getTotalSize();
		//get only the y because is isometric
		transform.position			= ( ((16 * 3) + 16) / 48 * (total.y * 1/2f * Vector3.up * Constants.BATTLE_MAP_TILE_SIZE_Y * 0.5f)) + ( Vector3.up * _offsetYPosition );
		
		float xpos					= _bmEntity.getCenter().x;
		float ypos					= _bmEntity.getCenter().y;
		
		CSTransform.setPosition(transform, xpos, ypos + transform.position.y);
	}

	public override void show()
	{
		if (_bmEntity != null)
		{
			base.show();
		}
	}
	
	public override void hide()
	{
		if(_bmEntity != null && _bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_WALL)
		{
			forceHide();
			return;
		}
		
		base.hide();
	}
	
	private bool moveBuilding( bool canBuild)
	{
		setPositionInMiddleTop();
		
		return true;
	}
}
