/*
 * Builds the environment objects of a battle map: forests, trees, stones, resource rocks, water
 * and spawn-protection areas. Each object is either reused from a pool keyed by its model name or
 * instantiated from one of three prefabs loaded in the constructor. The constructor stores the
 * container transform, loads the prefabs and registers one pool per environment model row.
 * createEnvEntity then takes an object, parents it under that container, sets up its
 * EnvironmentEntity component and its state, and assigns sprites. Forest TIDs light up to four
 * tree renderers under a "Trees" child, and every other TID uses a single "Sprite" renderer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EnvironmentFactory {

    /// <summary>
    /// Container that receives every created object and the pools registered in fillThePool.
    /// </summary>
    private Transform envPool;
    private GameObject envGUIPrefabRef;
    private GameObject envWaterRefPreb;
    private GameObject envTreeRefPreb;
    private GameObject envForestRefPreb;
    /// <summary>
    /// True only while fillThePool runs. While it is set, createEnvEntity instantiates prefabs
    /// instead of drawing from pools, and attachEnvGUI destroys with deferred Destroy and skips
    /// BHUD listener registration.
    /// </summary>
    private bool creating = false;

    /// <summary>
    /// The prefabs are loaded before fillThePool runs, so createEnvEntity always has a prefab to
    /// fall back to when a pool is empty.
    /// </summary>
    public EnvironmentFactory( Transform container ) {
        envPool = container;

        envTreeRefPreb = Resources.Load<GameObject>( "items/environment/environment/TreePrefab" );
        envWaterRefPreb = Resources.Load<GameObject>( "items/environment/environment/WaterPrefab" );
        envForestRefPreb = Resources.Load<GameObject>( "items/environment/environment/ForestPrefab" );
        fillThePool();
    }

    private void fillThePool() {
        // One pool is registered per model row under the model's Name, the same key
        // createEnvEntity uses with hasAvaliableObjects and newObject; an empty list registers no
        // pools.
        IList<EnvironmentModel> envModelList = EnvironmentModel.getAllExcelRows();

        creating = true;

        for( int i = 0; i < envModelList.Count; i++ ) {
            PoolSystem.initPrefabPool( envModelList[i].Name, null, envPool, 0, 30 );
        }

        creating = false;
    }

    /// <summary>
    /// Returns a fully set-up entity for one model at one cell. init must run before setEntityState
    /// and setSprite, because setSprite reads envEntity.envModel and, for dynamic sprites,
    /// envEntity.entityState.
    /// </summary>
    public EnvironmentEntity createEnvEntity( EnvironmentModel model, Point cell, BattleMap world, int ID, EntityProcessor.EntityState eState ) {
        GameObject gameObj = null;

        // Instantiation is used while pools are being filled or when the pool for this model name
        // has nothing free. The prefab is chosen by TID: the three forest TIDs use the forest
        // prefab, trees, stones and resource rocks share the tree prefab, and water and the extra
        // spawn-protection area share the water prefab.
        if( creating || !PoolSystem.hasAvaliableObjects( model.Name ) ) {
            switch( model.TID ){
                case TID.TID_ENV_FOREST_1:
                case TID.TID_ENV_FOREST_2:
                case TID.TID_ENV_FOREST_3:
                    gameObj = UnityEngine.Object.Instantiate( envForestRefPreb );
                    break;
                case TID.TID_ENV_TREE_BIG:
                case TID.TID_ENV_TREE_SMALL_1:
                case TID.TID_ENV_TREE_SMALL_2:
                case TID.TID_ENV_STONE_BIG_1:
                case TID.TID_ENV_STONE_BIG_2:
                case TID.TID_ENV_STONE_SMALL_1:
                case TID.TID_ENV_GOLD_ROCK:
                case TID.TID_ENV_FOOD_ROCK:
                case TID.TID_ENV_GOLDFOOD_ROCK:
                    gameObj = UnityEngine.Object.Instantiate( envTreeRefPreb );
                    break;
                case TID.TID_ENV_WATER:
                case TID.TID_ENV_EXTRA_PROTECTION_SPAWN_AREA:
                    gameObj = UnityEngine.Object.Instantiate( envWaterRefPreb );
                    break;
            }    
        }
        else {
            gameObj = PoolSystem.newObject( model.Name );
        }

        // Pooled and freshly instantiated objects alike are re-parented under the container and
        // renamed to model.Name, the pool key.
        gameObj.transform.SetParent( this.envPool );

        gameObj.name = model.Name;

        // The prefab must carry an EnvironmentEntity component. Its controller is optional and is
        // initialised only when present.
        EnvironmentEntity envEntity = gameObj.GetComponent<EnvironmentEntity>();         
        envEntity.init( world, model, null, cell, ID );
        if( envEntity.getController() != null ) {
            envEntity.getController().init();
        }

        envEntity.setEntityState( eState );
        // setSprite runs before the GUI is removed, so BuildingGraphic is already bound to the
        // sprite objects. Interactive models lose their EntityGUI child everywhere except the
        // village scene.
        bool isVillage = Singleton<SceneManager>.Instance.isVillage();
        setSprite( gameObj, envEntity, cell );
        if( model.Interactuable && !isVillage ) {
            destroyEnvGUI( gameObj );         
        }         
        // Ground is created through CellsFactory only for models flagged HasGround.
        if( model.HasGround ) {
            createGround( envEntity );
        }

        return envEntity;
    }

    /// <summary>
    /// Sets the new state and then rebuilds the sprite, so models with DynamicSprite switch to the
    /// frame named after the new state.
    /// </summary>
    public void changeEntityState( EnvironmentEntity envEntity, EntityProcessor.EntityState newState ) {
        envEntity.setEntityState( newState );
        setSprite( envEntity.gameObject, envEntity, envEntity.cell );
    }

    private void setSprite( GameObject obsStructureGObj, EnvironmentEntity envEntity, Point cell ) {
        EnvironmentModel model = envEntity.envModel;
        // The three forest TIDs use the multi-renderer tree layout; every other TID, water
        // included, goes through setOtherSprite.
        if( model.TID == TID.TID_ENV_FOREST_1 || model.TID == TID.TID_ENV_FOREST_2 || model.TID == TID.TID_ENV_FOREST_3 ) {
            setForestSprite( obsStructureGObj, envEntity, cell );
        }
        else {
            setOtherSprite( obsStructureGObj, envEntity, cell );
        }
    }

    private void setForestSprite( GameObject obsStructureGObj, EnvironmentEntity envEntity, Point cell ) {
        EnvironmentModel model = envEntity.envModel;
        // The sector rules of the player's current map cell decide between the volcano frame and
        // the normal frame. The same frame is then given to each area renderer that is found.
        BigMapSectorRulesModel sectorModel = BigMapSectorRulesModel.getSectorRuleModel( Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getMapCell() );

        bool volcanicArea = sectorModel.IsVolcano;
        SpriteInfo spriteInfo = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo( model.ExportNameBase );
        Sprite normalSprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName( volcanicArea ? model.VolcanoExportName : model.ExportName, spriteInfo.fileName );
        Point blockArea = new Point();
        Point offset = new Point();
        // Areas 0 to 3 are cast to EnvEntityArea. Each area's renderer is the child of Trees named
        // after the enum value plus "Sprite", and a missing child is skipped.
        int totalEnvArea = 4;
        Transform trees = obsStructureGObj.transform.Search( "Trees" );
        for( int i = 0; i < totalEnvArea; i++ ) {
            EnvironmentEntity.EnvEntityArea area = (EnvironmentEntity.EnvEntityArea)i;
            bool needToBlock = envEntity.needToBlockArea( area );
            string treeName = ( (EnvironmentEntity.EnvEntityArea)i ).ToString() + "Sprite";
            Transform treeTransform = trees.FindChild( treeName );
            if( treeTransform != null ) {
                SpriteRenderer treeRenderer = treeTransform.GetComponent<SpriteRenderer>();
                // A renderer is shown only if the entity blocks that area. Only then is its block
                // area computed and used for tint and sorting order, so hidden renderers keep
                // their previous tint and order.
                treeRenderer.enabled = needToBlock;
                if( needToBlock ) {
                    envEntity.getBlockArea( area, ref blockArea, ref offset );
                    treeRenderer.color = new Color( model.Red, model.Green, model.Blue, model.Alpha );
                    treeRenderer.sortingOrder = TileUtils.calculateLayerSortingOrder( blockArea, 160 );
                }

                // The sprite and the BuildingGraphic are set up for hidden renderers as well as
                // shown ones.
                treeRenderer.sprite = normalSprite;

                attachAndInitBuildingGraphic( envEntity, treeTransform.gameObject );
            }
        }
    }

    /// <summary>
    /// Places the single "Sprite" renderer at the entity's center, lowered by a quarter of the
    /// sprite's world height.
    /// </summary>
    private void setSpritePosition( EnvironmentEntity envEntity ) {
        SpriteRenderer sr = envEntity.transform.Search<SpriteRenderer>( "Sprite" );

        Point layoutArea = new Point( envEntity.envModel.EnvWidth, envEntity.envModel.EnvHeight );

        int offsetX = ( envEntity.width / 2 - layoutArea.x / 2 );
        int offsetY = ( envEntity.height / 2 - layoutArea.y / 2 );
        Point newOffset = new Point( offsetX, offsetY );
        Point blockArea = envEntity.cell + newOffset;

        blockArea += new Point( envEntity.envModel.EnvWidth - 1, 0 );

        float spriteHeight = sr.sprite.bounds.size.y;
        // For example, a sprite 2 world units tall ends 0.5 units below getCenter().
        sr.transform.setPosition( envEntity.getCenter() - new Vector2( 0f, spriteHeight ) / 4 );
    }

    /// <summary>
    /// Forces the Sprite subtree visible, then assigns its frame, tint, sorting order, position and
    /// layer.
    /// </summary>
    private void setOtherSprite( GameObject obsStructureGObj, EnvironmentEntity envEntity, Point cell ) {

        EnvironmentModel model = envEntity.envModel;

        Transform spriteTransform = obsStructureGObj.transform.FindChild( "Sprite" );
        SwapVisibilityHelper.setVisibleRecursive( spriteTransform, true );

        string envSpriteName = null;
        // Dynamic sprites append the lower-cased state name to ExportName, so a state named Idle
        // would give ExportName + "_idle"; static sprites use ExportName as is.
        if( envEntity.envModel.DynamicSprite ) {
            string dynamicName = envEntity.entityState.ToString().ToLower();
            envSpriteName = model.ExportName + "_" + dynamicName;
        }
        else {
            envSpriteName = model.ExportName;
        }

        SpriteInfo spriteInfo = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo( model.ExportNameBase );
        Sprite otherSprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName( envSpriteName, spriteInfo.fileName );
        SpriteRenderer spriteRenderer = spriteTransform.GetComponent<SpriteRenderer>();

        spriteRenderer.sprite = otherSprite;
        spriteRenderer.color = new Color( model.Red, model.Green, model.Blue, model.Alpha );
        // The sorting order comes from the cell passed in, with 160 handed to TileUtils unchanged.
        spriteRenderer.sortingOrder = TileUtils.calculateLayerSortingOrder( cell, 160 );

        // Water is positioned straight from the cell's grid-to-world conversion plus a fixed
        // horizontal shift and drawn on BuildingGround. All other models are centred through
        // setSpritePosition and drawn on Items.
        if( envEntity.envModel.TID == TID.TID_ENV_WATER ) {
            Vector2 waterPosition = cell.gridSpaceToWorldSpace( Constants.BATTLE_MAP_GRID_SPACE ) + new Vector2( 0.4125f, 0f );
            spriteTransform.setPosition( waterPosition );
            spriteRenderer.sortingLayerName = "BuildingGround";
        }
        else {
            setSpritePosition( envEntity );
            spriteRenderer.sortingLayerName = "Items";
        }

        // Only interactive models get a BuildingGraphic bound to the sprite object.
        if( model.Interactuable ) {
            attachAndInitBuildingGraphic( envEntity, spriteTransform.gameObject );
        }
    }

    /// <summary>
    /// Leaves gameObj with an empty Trees child: existing children are destroyed, and if there is
    /// no Trees child a new empty one is created and parented.
    /// </summary>
    private void resetTrees( GameObject gameObj ) {
        Transform treesT = gameObj.transform.Search( "Trees" );
        if( treesT != null ) {
            treesT.DestroyAllChildren( true );
        }
        else {
            treesT = ( new GameObject( "Trees" ) ).transform;
            treesT.SetParent( gameObj.transform );
        }
    }

    /// <summary>
    /// DestroyImmediate removes the GUI within the same frame, so later searches for EntityGUI no
    /// longer find it.
    /// </summary>
    private void destroyEnvGUI( GameObject gameObj ) {
        Transform EGUI = gameObj.transform.Search( "EntityGUI" );
        if( EGUI != null ) {
            UnityEngine.Object.DestroyImmediate( EGUI.gameObject );
        }
    }

    /// <summary>
    /// Adds the village entity GUI only when no EntityGUI child exists, then removes the
    /// CanUpgradeSignal and ConstructingPosts children. While creating is set, removal is deferred
    /// with Destroy and listeners are skipped. Otherwise the children go at once and each BHUD
    /// under EntityGUI is bound to the entity.
    /// </summary>
    private void attachEnvGUI( GameObject gameObj, EnvironmentEntity envEntity ) {
        Transform guiRootT = gameObj.transform.Search( "EntityGUI" );

        if( guiRootT == null ) {

            ComplementFactory.attachVillageEntityGUI( gameObj, envEntity, false );

            string[] children = new string[] { "CanUpgradeSignal", "ConstructingPosts" };
            if( creating ) {
                for( int i = 0; i < children.Length; i++ ) {
                    UnityEngine.Object.Destroy( gameObj.transform.Search( children[i] ).gameObject );
                }
            }
            else {
                for( int i = 0; i < children.Length; i++ ) {
                    UnityEngine.Object.DestroyImmediate( gameObj.transform.Search( children[i] ).gameObject );
                }
            }
        }

        if( !creating ) {
            // When the GUI was just attached, guiRootT is still null, so EntityGUI is searched for
            // again.
            BHUD[] bhudComponents = ( guiRootT != null ? guiRootT : gameObj.transform.Search( "EntityGUI" ) ).GetComponentsInChildren<BHUD>();
            for( int i = 0; i < bhudComponents.Length; i++ ) {
                bhudComponents[i].setBuildingAndRegisterListeners( envEntity );
            }
        }
    }

    private void destroyTrees( GameObject gameObj ) {
        Transform treesT = gameObj.transform.Search( "Trees" );
        if( treesT != null ) {
            UnityEngine.Object.DestroyImmediate( treesT.gameObject );
        }
    }

    private void destroyGround( GameObject gameObj ) {
        Transform groundT = gameObj.transform.Search( "GroundSprite" );
        if( groundT != null ) {
            UnityEngine.Object.DestroyImmediate( groundT.gameObject );
        }
    }

    private bool hasGround( GameObject gameObj ) {
        return ( gameObj.transform.Search( "GroundSprite" ) != null );
    }

    private void createGround( EnvironmentEntity envEntity ) {
		CellsFactory.createGround( envEntity, true );
    }

    /// <summary>
    /// The object must already have a BuildingGraphic. Its default color uses only the model's RGB,
    /// without the alpha the renderer tint uses.
    /// </summary>
    private void attachAndInitBuildingGraphic( EnvironmentEntity envEntity, GameObject gameObj ) {
        BuildingGraphic bGraphic = gameObj.GetComponent<BuildingGraphic>();
        bGraphic.init( envEntity );
        bGraphic.setDefaultColor( new Color( envEntity.envModel.Red, envEntity.envModel.Green, envEntity.envModel.Blue ) );
    }

    private void destroyBuildingGraphic( GameObject gameObj ) {
        BuildingGraphic bGraphic = gameObj.GetComponent<BuildingGraphic>();
        if( bGraphic != null ) {
            bGraphic.enabled = true;
            UnityEngine.Object.DestroyImmediate( bGraphic );
        }
    }

    /// <summary>
    /// Removes the BuildingGraphic from each of the four area tree renderers, found by the same
    /// enum-name-plus-"Sprite" lookup that setForestSprite uses.
    /// </summary>
    private void destroyForestBuildingGraphic( GameObject gameObj ) {
        int totalEnvArea = 4;
        Transform trees = gameObj.transform.Search( "Trees" );
        for( int i = 0; i < totalEnvArea; i++ ) {
            EnvironmentEntity.EnvEntityArea area = (EnvironmentEntity.EnvEntityArea)i;
            string treeName = ( (EnvironmentEntity.EnvEntityArea)i ).ToString() + "Sprite";
            Transform treeTransform = trees.FindChild( treeName );
            destroyBuildingGraphic( treeTransform.gameObject );
        }
    }
}
