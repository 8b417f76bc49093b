/*
 * Instantiates a trap from a single prefab under a container and initialises its Trap component.
 * In village or scout scenes it also wires a controller, a range display and the village GUI.
 * Every trap then gets a construction post and a sprite, placed and sorted from its cell and
 * width, with a BuildingGraphic bound to it.
 */
using UnityEngine;

public class TrapFactory {
    private GameObject trapRef;
    private BattleMap world;
    private Transform trapContainer;
    public TrapFactory( BattleMap world, Transform container ) {
        this.trapContainer = container;
        this.world = world;
        trapRef = Resources.Load<GameObject>( "items/traps/Trap" );
    }

    public Trap createTrap( TrapModel trapmodel, Team team, Point cell, int id, bool triggered ) {
        GameObject gameObject = GameObject.Instantiate( trapRef );
        gameObject.transform.SetParent( this.trapContainer );
        gameObject.name = trapmodel.Name + "  Lvl: " + trapmodel.Level;

        Trap trap = gameObject.GetComponent<Trap>();
        trap.init( world, trapmodel, team, cell, id, triggered );

        // The controller, range and GUI are added only in village or scout scenes; elsewhere no
        // controller is set here.
        if( Singleton<SceneManager>.Instance.isVillage() || Singleton<SceneManager>.Instance.isScout() ) {
            trap.setController( gameObject.GetComponent<BattleMapEntityController>() );
            trap.getController().init();
            ComplementFactory.addRange( gameObject, trap, trapmodel );
            ComplementFactory.attachVillageEntityGUI( gameObject, trap, true );
        }
        trap.battleMap.getComplementFactory().initConstructionPost( trap );
        setSprite( gameObject, trapmodel, trap );
        return trap;
    }

    private void setSprite( GameObject structure, TrapModel trapmodel, Trap trap ) {
        SpriteRenderer spriteRenderer = structure.transform.Search( "Sprite" ).GetComponent<SpriteRenderer>();
        string filename = "FullAtlas/buildings_and_misc";
        Sprite _sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName( trapmodel.getExportName(), filename );
        spriteRenderer.sprite = _sprite;
        spriteRenderer.sortingOrder = TileUtils.calculateLayerSortingOrder( trap.cell, 160 );

        // The sprite is anchored at the trap's rightmost column. For example, a trap at (10,4)
        // with width 2 is drawn at grid point (11,4), converted to world space.
        Point blockArea = trap.cell + new Point( trap.width - 1, 0 );
        Vector2 twSP = blockArea.gridSpaceToWorldSpace( Constants.BATTLE_MAP_GRID_SPACE );
        spriteRenderer.transform.setPosition( twSP );

        spriteRenderer.gameObject.AddComponent<BuildingGraphic>().init( trap );
    }
}
