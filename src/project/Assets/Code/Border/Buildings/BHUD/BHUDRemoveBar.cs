/*
 * Fills a removal progress bar from the building's BarHelper. It polls in LateUpdate after init
 * and is shown only while the building is being removed.
 */
using UnityEngine;

public class BHUDRemoveBar : BHUD
{
	public Color _defaultColor = Color.magenta;
	
	private UnityEngine.UI.Image _bar;
	private float _factor = 0f;
	private Regulator _regulator = null;
	
	private BarHelper removeBarHelper;
	
	public override void init()
	{
		base.init ();
		
		_bar 			= this.GetComponent <UnityEngine.UI.Image>();
		_bar.color 	= _defaultColor;
		
		_regulator		= new Regulator(60f, true);
		
		if(_bmEntity.getController().isRemoving())
		{
			startRemove();
		}
		else
		{
			hide();
		}
	}
	
	private void startRemove()
	{
		if (_bmEntity.getController().isRemoving())
		{
			removeBarHelper = _bmEntity.getController().getBarHelper();
			// Without a bar helper the bar is not shown here and LateUpdate never polls.
			if (removeBarHelper == null)
			{
				return;
			}
			
			_factor = 0f;
			resetBar();
			checkBar();
			
			show();
		}
	}
	
	void finishRemove()
	{
		if (!_bmEntity.getController().isUpgrading() && !_bmEntity.getController().isCreating())
		{
			hide();
		}
	}
	
	private void resetBar()
	{
		_bar.fillAmount					= 0;
	}
	
	private void checkBar()
	{
		float precentageCompleted = removeBarHelper.getPertentageCompletedInversed();
		// Only a rise of more than 0.01 updates the fill. For example, with _factor 0.30 a reading
		// of 0.305 leaves the fill unchanged, while 0.32 sets it. Lower readings are ignored.
		if (precentageCompleted - _factor > 0.01f)
		{
			_factor = precentageCompleted;
			
			_bar.fillAmount = _factor;
		}
	}
	
	private void LateUpdate()
	{
		// Nothing runs until init has created _regulator.
		if (_regulator == null)
		{
			return;
		}
		
		if (removeBarHelper != null)
		{
			checkBar();
		}
	}
}
