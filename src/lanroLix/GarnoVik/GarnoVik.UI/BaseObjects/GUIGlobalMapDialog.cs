/*
 * Dialog that, on wake, finds the map generator under its content and hands itself to it once,
 * then forwards every data refresh to it.
 */
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

public class GUIGlobalMapDialog : GUIDialog
{
	GUIGlobalMapGenerator _mapGenerator;
	
	protected override void Awake( )
	{
		base.Awake();	
		_mapGenerator = this.transform.Find( "Dialog/Content/BigMapContent" ).GetComponent<GUIGlobalMapGenerator>();
		_mapGenerator.init(this);
	}
	
	public override void updateData( )
	{
		_mapGenerator.updateData();
	}
}
