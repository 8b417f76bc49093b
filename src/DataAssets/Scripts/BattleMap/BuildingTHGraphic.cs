/*
 * Town hall graphic that adds three honour decoration sprites found under the entity. Their
 * enabled state is set from the honour of the battle map's player. Selection, sorting order,
 * sorting layer and the destroyed state are applied to each enabled decoration, and the base class
 * handles the main sprite.
 */
using UnityEngine;
using Cocos2D;

public class BuildingTHGraphic : BuildingGraphic {
	
	public SpriteRenderer honorTHDecMiddleSprite;
	public SpriteRenderer honorTHDecBackSprite;
	public SpriteRenderer honorTHDecTopSprite;

	public override void init( BattleMapGameEntity entity )
	{
		honorTHDecMiddleSprite = entity.transform.Search<SpriteRenderer>( "HonorTHDecMiddleSprite" );
		honorTHDecBackSprite = entity.transform.Search<SpriteRenderer>( "HonorTHDecBackSprite" );
		honorTHDecTopSprite = entity.transform.Search<SpriteRenderer>( "HonorTHDecTopSprite" );

		// Honour setup runs before base.init because base.init may call the overridden
		// setSelected, which reads each decoration's enabled flag.
		setupHonor();
		base.init( entity );
	}

	public override bool setSelected( bool selected )
	{
		if(oldSelected == selected)
		{
			return true;
		}
		if(selected)
		{
			CCSequence seq = ActionAnimLibrary.selectUpDownAction();
			
			CCRepeatForever blackWhite = ActionAnimLibrary.selectLightDarkAction();

			CCSequence scaleSequence = ActionAnimLibrary.selectScaleUpDownAction();
			
			blackWhite.Tag = tags[0];
			scaleSequence.Tag = tags[1];
			if(honorTHDecMiddleSprite.enabled)
			{
				// The first enabled decoration gets the original actions and the others get
				// Copy(), so each target runs its own action instance.
				addActionTo( honorTHDecMiddleSprite, seq, scaleSequence, blackWhite );
			}
			if(honorTHDecBackSprite.enabled)
			{
				addActionTo( honorTHDecBackSprite, seq.Copy(), scaleSequence.Copy(), blackWhite.Copy() );
			}
			if(honorTHDecTopSprite.enabled)
			{
				addActionTo( honorTHDecTopSprite, seq.Copy(), scaleSequence.Copy(), blackWhite.Copy() );
			}
		}else
		{
			if(honorTHDecMiddleSprite.enabled)
			{
				removeActionFrom( honorTHDecMiddleSprite );
			}
			if(honorTHDecBackSprite.enabled)
			{
				removeActionFrom( honorTHDecBackSprite );
			}
			if(honorTHDecTopSprite.enabled)
			{
				removeActionFrom( honorTHDecTopSprite );
			}
		}
		// oldSelected still holds the previous value here, so the base passes its own check,
		// animates the main sprite and records the new state.
		return base.setSelected( selected );
	}
	
	public void setupHonor()
	{
		int honor = DataPersistent.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getHonor();
		BuildingExtensions.setupHonor( honor, honorTHDecMiddleSprite, honorTHDecBackSprite, honorTHDecTopSprite );
	}

	public override void setSoringOrder( int order )
	{
		base.setSoringOrder( order );
		// With order 10, the middle and top decorations get 11 and draw in front of the building,
		// and the back decoration gets 9 and draws behind it.
		if( honorTHDecMiddleSprite.enabled ) this.honorTHDecMiddleSprite.sortingOrder = order + 1;
		if( honorTHDecBackSprite.enabled ) this.honorTHDecBackSprite.sortingOrder = order - 1;
		if( honorTHDecTopSprite.enabled )  this.honorTHDecTopSprite.sortingOrder = order + 1;
	}

	public override void setLayeringName( string layer )
	{
		base.setLayeringName( layer );
		if( honorTHDecMiddleSprite.enabled ) this.honorTHDecMiddleSprite.sortingLayerName = layer;
		if( honorTHDecBackSprite.enabled ) this.honorTHDecBackSprite.sortingLayerName = layer;
		if( honorTHDecTopSprite.enabled )  this.honorTHDecTopSprite.sortingLayerName = layer;
	}

	public override void setDestroyedGraphic()
	{		
		base.setDestroyedGraphic();
		// A destroyed town hall shows none of the decorations.
		honorTHDecMiddleSprite.enabled = honorTHDecBackSprite.enabled = honorTHDecTopSprite.enabled = false;
	}

	protected override void OnDestroy()
	{
		if( GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting )
			return;

		// Decoration actions are removed before the base clears the main sprite and the listeners.
		if( oldSelected )
		{
			if(honorTHDecMiddleSprite.enabled)
			{
				this.removeActionFrom( honorTHDecMiddleSprite );
			}
			if(honorTHDecBackSprite.enabled)
			{
				this.removeActionFrom( honorTHDecBackSprite );
			}
			if(honorTHDecTopSprite.enabled)
			{
				this.removeActionFrom( honorTHDecTopSprite );
			}
		}

		base.OnDestroy();
	}
}
