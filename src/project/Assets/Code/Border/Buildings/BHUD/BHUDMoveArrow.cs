/*
 * Places an arrow on one side of a building, chosen by _pos, and repositions it on every can-build
 * callback so it follows the building while it is moved. The offset is the normalized direction
 * from the building's center to its position, rotated about z and scaled by half the building's
 * width or height.
 */
using UnityEngine;
using TMPro;

public class BHUDMoveArrow : BHUD
{	
	public enum EARROW_POS{
		TOP = 0,
		BOT,
		LEFT,
		RIGHT
	}
	
	public EARROW_POS _pos;
	
	public float _angle		= 30f;
	
	public float _mod		= 1.2f;

	public override void init()
	{
		// Army camps skip everything, including base.init, so they get no arrow.
		if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_ARMY_CAMP)
		{
			return;
		}
		base.init(); 

		setPositionInMiddleTop();
		
		show();
	}
	
	protected override void registerAllListeners()
	{
		(_bmEntity as Building).getController().getListeners().addCanBuildListener(moveBuilding, (int)EListenerConflictLevel.BELOW_NORMAL);
	}
	
	public override void unRegisterAllListeners()
	{
		if (_bmEntity != null)
		{
			(_bmEntity as Building).getController().getListeners().removeCanBuildListener(moveBuilding);
		}
	}

	public override void setPositionInMiddleTop()
	{
		Vector3 totalPos		= Vector3.zero;
		// totalPos starts as center minus pos, so without the side offset the arrow would land
		// exactly on the center.
		Vector3 dirRot			= _bmEntity.getPos() - _bmEntity.getCenter();
		totalPos				= -dirRot;

		dirRot.Normalize();
		switch(_pos)
		{
		case EARROW_POS.TOP:
			dirRot = ( Quaternion.Euler(0, 0, -_angle) * dirRot);
			// The length is half the width times HYPOTENUSE_TILE_SIZE times _mod. For example,
			// width 4 and _mod 1.2 give 2.4 tile hypotenuses from the center. BOT uses the same
			// length with the direction turned a further 180 degrees.
			totalPos += (dirRot * (_bmEntity.getWidth() * 1f / 2f) * Constants.HYPOTENUSE_TILE_SIZE * (_mod ));
			break;
			
		case EARROW_POS.BOT:
			dirRot = ( Quaternion.Euler(0, 0, -180 - (_angle)) * dirRot);
			totalPos += (dirRot * (_bmEntity.getWidth() * 1f / 2f) * Constants.HYPOTENUSE_TILE_SIZE * (_mod ));
			break;
			
		case EARROW_POS.RIGHT:
			// LEFT and RIGHT use half the height instead, and point opposite each other in the
			// same way that TOP and BOT do.
			dirRot = Quaternion.Euler(0, 0, 180 + (_angle)) * dirRot;
			totalPos += (dirRot * (_bmEntity.getHeight() * 1f / 2f) * Constants.HYPOTENUSE_TILE_SIZE * (_mod ));
			break;
			
		case EARROW_POS.LEFT:
			dirRot = Quaternion.Euler(0, 0, (_angle)) * dirRot;
			totalPos += (dirRot * (_bmEntity.getHeight() * 1f / 2f) * Constants.HYPOTENUSE_TILE_SIZE * ( _mod ));
			break;
		}
		
		base.transform.position = ((Vector3)_bmEntity.getPos()) + totalPos;
	}
	
	
	private bool moveBuilding( bool canBuild)
	{
		setPositionInMiddleTop();
		
		return true;
	}
	
	public bool setShow(bool showSignal)
	{
		if(showSignal)
		{
			show();
			
		}else{
			hide();
		}
		
		return true;
	}
}
