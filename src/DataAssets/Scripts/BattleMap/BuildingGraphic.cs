/*
 * Drives the sprite of a battle-map building or trap and keeps it in step with the entity's
 * events. In init it subscribes to the entity's listener interface, and the scene kind decides
 * which events it hears. Those handlers swap sprites, change sorting layers and show or hide the
 * entity's "ConstructingPosts" child. Selection starts tagged Cocos2D actions through the shared
 * CCActionManager and removes them later by tag. _showingConstructionPost links startUpgrade to
 * OnLoadBattleMap, which hides the posts after a village load once the building is neither
 * upgrading nor creating.
 */
using UnityEngine;
using Cocos2D;

public class BuildingGraphic : MonoBehaviour {
	
	/// <summary>
	/// tags[0] marks the light/dark action, which runs on the SpriteRenderer, and tags[1] marks the
	/// scale action, which runs on the transform; removeActionFrom removes actions by these tags,
	/// and the up-down sequence gets no tag.
	/// </summary>
	protected readonly static byte[] tags = new byte[]{1,2};
	
	protected BattleMapGameEntity		_battleMapEntity;
	
	protected SpriteRenderer			_spriteRender;
	
	protected Color						_defaultColor = Color.white;

	protected bool _showingConstructionPost;

	/// <summary>
	/// Holds the last selection state that was applied; setSelected returns early when it matches,
	/// so repeated calls don't stack actions, and OnDestroy checks it to strip actions that are
	/// still running.
	/// </summary>
	protected bool oldSelected;

	void Awake()
	{	
		// Subscribed here and unsubscribed in OnDestroy, except when the game is reloading or
		// quitting.
		SceneManager.Instance.OnBattleMapSceneWasLoaded += OnLoadBattleMap;	
	}
		
	public virtual void init( BattleMapGameEntity mapGameEntity )
	{
		_spriteRender = GetComponent<SpriteRenderer>();
		_battleMapEntity = mapGameEntity;
		// Traps count as buildings here, so they get the same upgrade and layering listeners.
		bool isBuilding = PathFinderExtensions.isAnyBuilding( mapGameEntity.getCommonModel().getTID() ) || PathFinderExtensions.isAnyTrap( mapGameEntity.getCommonModel().getTID() );
		// Village and scout scenes get selection and editing listeners, attack or replay scenes
		// get only upgrade start and finish, and any other scene subscribes to nothing.
		if( SceneManager.Instance.isVillage() || SceneManager.Instance.isScout() )
		{
			mapGameEntity.getListenersInterface().addSelectedListener( setSelected );
			if( isBuilding )
			{
				mapGameEntity.getListenersInterface().addFinishUpgradeListener( finishUpgrade );
				mapGameEntity.getListenersInterface().addBuildingLeftInARightPositionListener( checkLayer );
				mapGameEntity.getListenersInterface().addCanBuildListener( canBuildHandler );
				mapGameEntity.getListenersInterface().addStartUpgradeListener( startUpgrade );
				
				// The entity may already be selected before this graphic exists, so the selection
				// animation is applied now instead of waiting for an event.
				if( mapGameEntity.getController().isSelected() )
				{
					setSelected( true );
				}
			}
		}else if( SceneManager.Instance.isAttackOrReplay() )
		{
			if( isBuilding )
			{
				mapGameEntity.getListenersInterface().addStartUpgradeListener( startUpgrade );
				mapGameEntity.getListenersInterface().addFinishUpgradeListener( finishUpgrade );
			}
		}
	}

	public void setBattleMapEntity( BattleMapGameEntity entity )
	{
		_battleMapEntity = entity;
	}
	
	public void setDefaultColor( Color dfc )
	{
		_defaultColor = dfc;
	}
	
	void startUpgrade()
	{
		SwapVisibilityHelper.setVisibleRecursive( _battleMapEntity.transform.Search("ConstructingPosts"), true );
		_showingConstructionPost = true;
	}

	protected bool canBuildHandler( bool canBuild )
	{
		// An invalid spot or a building being dragged lifts the sprite and its posts to the
		// "ItemsGUI" layer, and otherwise they go back to "Items"; the handler returns true either
		// way.
		if( !canBuild || TouchController.Instance.getState() == TouchController.TouchState.MOVING_BUILDING )
		{
			this.setLayeringName( "ItemsGUI" );
			SwapLayerAndOrder.setLayerAndOrderRecursive( _battleMapEntity.transform.Search("ConstructingPosts"), "ItemsGUI" );
		}else
		{
			this.setLayeringName( "Items" );
			SwapLayerAndOrder.setLayerAndOrderRecursive( _battleMapEntity.transform.Search("ConstructingPosts"), "Items" );
		}
		return true;
	}
	
	public void OnLoadBattleMap()
	{
		if( SceneManager.Instance.isVillage() )
		{
			// Only posts that startUpgrade made visible are considered for hiding.
			if( _showingConstructionPost == false )
				return;

			// Only buildings, not traps, with a controller that reports neither upgrading nor
			// creating get their posts hidden.
			if( _battleMapEntity != null 
				&& PathFinderExtensions.isAnyBuilding( _battleMapEntity.getCommonModel().getTID() )
				&& _battleMapEntity.getController() != null
			    && !_battleMapEntity.getController().isUpgrading()
			    && !_battleMapEntity.getController().isCreating() )
				{
					SwapVisibilityHelper.setVisibleRecursive( _battleMapEntity.transform.Search("ConstructingPosts"), false );
					_showingConstructionPost = false;
				}
		}
	}

	public virtual bool setSelected( bool selected )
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
			// The up-down and scale actions run on the transform, while the light/dark action runs
			// on the renderer.
			addActionTo( _spriteRender, seq, scaleSequence, blackWhite );
		}else
		{
			removeActionFrom( _spriteRender );
		}

		oldSelected = selected;

		return true;
	}
	
	protected void addActionTo( SpriteRenderer sp, CCAction upDownSeq, CCAction scaleUpDown, CCAction blackWhite )
	{
		Transform tf = sp.transform;
		CCActionManager.Instance.AddAction(upDownSeq, tf, false);
		CCActionManager.Instance.AddAction(scaleUpDown, tf, false);
		CCActionManager.Instance.AddAction(blackWhite, sp, false);
	}
	
	protected void removeActionFrom( SpriteRenderer sp, float defaultScale = 1 )
	{
		Transform tf = sp.transform;
		CCActionManager.Instance.RemoveActionByTag(tags[0], sp);
		CCActionManager.Instance.RemoveActionByTag(tags[1], tf);
		// Colour resets to white rather than to _defaultColor, and both x and y scale reset to
		// defaultScale, which is 1 unless given.
		sp.color = Color.white;
		tf.setLocalScaleXY(defaultScale);
	}
	
	public void checkLayer()
	{
		this.setLayeringName( "Items" );
	}

	public virtual void finishUpgrade(bool ok)
	{
		if(ok)
		{
			BattleMapGameEntity b = _battleMapEntity;

			// The sprite info for the base export name supplies the atlas file, and the frame for
			// the current export name is looked up in that file. The posts below are hidden
			// whether or not the upgrade succeeded.
			SpriteInfo sif = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo( b.getCommonModel().getExportNameBase() );
			
			Sprite sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName( b.getCommonModel().getExportName(), sif.fileName );
			setGraphic(sprite);	
		}

		SwapVisibilityHelper.setVisibleRecursive( _battleMapEntity.transform.Search("ConstructingPosts"), false );
	}

	public virtual void setLayeringName( string layer )
	{
		this._spriteRender.sortingLayerName = layer;
	}

	public virtual void setSoringOrder( int order )
	{
		this._spriteRender.sortingOrder = order;
		// A "StorageImage" child draws one step above, so order 5 gives the child 6.
		Transform storageImage = this.transform.Find( "StorageImage" );

		if( storageImage != null )
		{
			storageImage.GetComponent<SpriteRenderer>().sortingOrder = order + 1;
		}
	}
	
	public virtual void setDestroyedGraphic()
	{		
		// The destroyed frame comes from a fixed atlas, and the sprite moves to the
		// "BuildingGround" layer.
		Sprite sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName( _battleMapEntity.getCommonModel().getExportNameDestroyed(), "FullAtlas/buildings_and_misc" );
		_spriteRender.sprite = sprite;
		setLayeringName("BuildingGround");
	}
		
	public virtual void setGraphic(Sprite sprite)
	{		
		// setGraphic can run before init, so it fetches the renderer itself and records the
		// renderer's current colour as the default.
		if(_spriteRender == null)
		{
			_spriteRender = GetComponent<SpriteRenderer>();
			_defaultColor = _spriteRender.color;
		}
		_spriteRender.sprite = sprite;
	}
	
	public void removeListeners()
	{
		// Removes the full village-scene set of listeners whichever scene added them, and does so
		// only while an entity with a controller is attached.
		if ( _battleMapEntity != null && _battleMapEntity.getController() != null )
		{
			_battleMapEntity.getListenersInterface().removeSelectedListener( setSelected );
			if( PathFinderExtensions.isAnyBuilding( _battleMapEntity.getCommonModel().getTID() ) || PathFinderExtensions.isAnyTrap( _battleMapEntity.getCommonModel().getTID() ) )
			{
				_battleMapEntity.getListenersInterface().removeFinishUpgradeListener( finishUpgrade );
				_battleMapEntity.getListenersInterface().removeBuildingLeftInARightPositionListener( checkLayer );
				_battleMapEntity.getListenersInterface().removeCanBuildListener( canBuildHandler );
			 	_battleMapEntity.getListenersInterface().removeStartUpgradeListener( startUpgrade );
			}
		}
	}

	protected virtual void OnDestroy()
	{
		// No cleanup is done while the game reloads or quits.
		if( GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting )
			return;

		if( oldSelected )
		{
			this.removeActionFrom( _spriteRender );
		}

		removeListeners();
		SceneManager.Instance.OnBattleMapSceneWasLoaded -= OnLoadBattleMap;
	}

	public BattleMapGameEntity getEntity()
	{
		return _battleMapEntity;
	}
}
