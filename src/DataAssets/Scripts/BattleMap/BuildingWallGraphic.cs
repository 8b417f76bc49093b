/*
 * Wall graphic with four connector sprites (top, right, bottom and left) found under its own
 * transform; callers toggle them with the show methods. Selection animation, sorting order and the
 * destroyed state also apply to the connectors. A successful upgrade replaces the connector
 * sprites with frames for the new level.
 */
using UnityEngine;
using Cocos2D;

public class BuildingWallGraphic : BuildingGraphic 
{	
	private SpriteRenderer topWallConnector;
	private SpriteRenderer rightWallConnector;
	private SpriteRenderer bottomWallConnector;
	private SpriteRenderer leftWallConnector;

	public override void init(BattleMapGameEntity entity)
	{
		topWallConnector = transform.Search<SpriteRenderer>( "TopWallConnectorSprite" );
		rightWallConnector = transform.Search<SpriteRenderer>( "RightWallConnectorSprite" );
		bottomWallConnector = transform.Search<SpriteRenderer>( "BottomWallConnectorSprite" );
		leftWallConnector = transform.Search<SpriteRenderer>( "LeftWallConnectorSprite" );
		// Connectors are looked up before base.init because base.init may call the overridden
		// setSelected, which reads them.
		base.init (entity);
	}

	public override bool setSelected (bool selected)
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
			// Only enabled connectors animate. The first one gets the original actions and later
			// ones get Copy(), so each target runs its own instance.
			if(topWallConnector.enabled)
			{
				addActionTo( topWallConnector, seq, scaleSequence, blackWhite );
			}
			if(rightWallConnector.enabled)
			{
				addActionTo( rightWallConnector, seq.Copy(), scaleSequence.Copy(), blackWhite.Copy() );
			}
			if(bottomWallConnector.enabled)
			{
				addActionTo( bottomWallConnector, seq.Copy(), scaleSequence.Copy(), blackWhite.Copy() );
			}
			if(leftWallConnector.enabled)
			{
				addActionTo( leftWallConnector, seq.Copy(), scaleSequence.Copy(), blackWhite.Copy() );
			}
		}else
		{
			if(topWallConnector.enabled)
			{
				removeActionFrom( topWallConnector );
			}
			if(rightWallConnector.enabled)
			{
				removeActionFrom( rightWallConnector );
			}
			if(bottomWallConnector.enabled)
			{
				removeActionFrom( bottomWallConnector );
			}
			if(leftWallConnector.enabled)
			{
				removeActionFrom( leftWallConnector );
			}
		}
		return base.setSelected( selected );
	}
	
	public override void finishUpgrade(bool ok)
	{
		base.finishUpgrade( ok );

		if(ok)
		{
			// The entity is cast to Building to read buildingModel, so an entity of another type
			// throws InvalidCastException here.
			Building buildingTypeGameEntity = (Building)_battleMapEntity;

			// Frame names carry the level, so level 3 gives "defense_wall_ver_connector_lvl3" and
			// "defense_wall_hor_connector_lvl3", both looked up in the atlas file found from
			// ExportNameBase.
			string nameVerWallConn = "defense_wall_ver_connector_lvl"+buildingTypeGameEntity.buildingModel.Level;
			string nameHorWallConn = "defense_wall_hor_connector_lvl"+buildingTypeGameEntity.buildingModel.Level;
			
			SpriteInfo sif = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo( buildingTypeGameEntity.buildingModel.ExportNameBase );
			
			// The "hor" frame ends up on the top and bottom connectors, and the "ver" frame on the
			// right and left ones.
			Sprite verWallSprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName( nameHorWallConn, sif.fileName );
			Sprite horWallSprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName( nameVerWallConn, sif.fileName );
			
			topWallConnector.sprite = verWallSprite;
			bottomWallConnector.sprite = verWallSprite;
			
			rightWallConnector.sprite = horWallSprite;
			leftWallConnector.sprite = horWallSprite;
		}
	}

	public override void setSoringOrder( int order )
	{
		base.setSoringOrder( order );

		// With order 10, the left and top connectors get 9 and draw behind the wall, and the right
		// and bottom ones get 11 and draw in front.
		leftWallConnector.sortingOrder = order - 1;
		bottomWallConnector.sortingOrder = order + 1;
		topWallConnector.sortingOrder = order - 1;
		rightWallConnector.sortingOrder = order + 1;

	}

	/// <summary>
	/// A connector's enabled flag also decides whether it takes part in selection animation and
	/// cleanup.
	/// </summary>
	public void showTopWallConnector(bool show)
	{
		topWallConnector.enabled = show;
	}
	
	public void showRightWallConnector(bool show)
	{
		rightWallConnector.enabled = show;
	}
	
	public void showBottomWallConnector(bool show)
	{
		bottomWallConnector.enabled = show;
	}
	
	public void showLeftWallConnector(bool show)
	{
		leftWallConnector.enabled = show;
	}
	
	public void showAllWallConnectors(bool show)
	{
		topWallConnector.enabled = show;
		rightWallConnector.enabled = show;
		bottomWallConnector.enabled = show;
		leftWallConnector.enabled = show;
	}

	public override void setDestroyedGraphic()
	{		
		base.setDestroyedGraphic();
		// A destroyed wall shows no connectors.
		topWallConnector.enabled = leftWallConnector.enabled = bottomWallConnector.enabled = rightWallConnector.enabled = false;
	}

	protected override void OnDestroy()
	{
		if( GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting )
			return;

		// Connector actions are removed before the base clears the main sprite and the listeners.
		if( oldSelected )
		{
			if(topWallConnector.enabled)
			{
				this.removeActionFrom( topWallConnector );
			}
			if(rightWallConnector.enabled)
			{
				this.removeActionFrom( rightWallConnector );
			}
			if(bottomWallConnector.enabled)
			{
				this.removeActionFrom( bottomWallConnector );
			}
			if(leftWallConnector.enabled)
			{
				this.removeActionFrom( leftWallConnector );
			}
		}

		base.OnDestroy();
	}
}
