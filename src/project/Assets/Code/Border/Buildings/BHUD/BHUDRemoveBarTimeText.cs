/*
 * Shows the remaining removal time above the building. init first fills the text with the
 * localized building name. Then LateUpdate, whenever Regulator(1f, true) reports ready, replaces
 * it with the remaining time from the controller's BarHelper.
 */
using UnityEngine;
using TMPro;

public class BHUDRemoveBarTimeText : BHUD
{
	public Color _defaultColor = Color.white;
	
	private TextMeshProUGUI _text;
	private UnityEngine.UI.Image _bar;
	private string _currentTimeStr;
	private float _factor = 0f;
	
	private Regulator _regulator = null;
	private BarHelper barHelper;
	
	public override void init()
	{
		base.init();
		
		_text						= GetComponent<TextMeshProUGUI>();
		_text.color					= _defaultColor;
		_text.text					= TextModel.findByNameAndReplaceLbs(_bmEntity.getCommonModel().getNameTID());
		
		// Starting empty means the first check always writes the time string.
		_currentTimeStr				= string.Empty;
		_regulator					= new Regulator(1f, true);
		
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
	
	private void checkTime()
	{
		if ( _bmEntity != null)
		{
			BarHelper barHelper 	= _bmEntity.getController().getBarHelper();
			// With no bar helper, the text keeps showing the building name or the last time
			// written.
			if (barHelper != null)
			{
				string timeStr = TimeUtils.getTimeString((double)barHelper.getRemainingTime(), false, 2);
				// The TextMeshPro text is reassigned only when the formatted time actually
				// changes.
				if (timeStr != _currentTimeStr)
				{
					_currentTimeStr = timeStr;
					
					_text.text = _currentTimeStr;
				}
			}
		}
	}
	
	private void LateUpdate()
	{
		if (_regulator == null)
		{
			// Nothing runs before init creates the regulator.
			return;
		}
		
		if (_regulator.isReady())
		{
			checkTime();
		}
	}
}
