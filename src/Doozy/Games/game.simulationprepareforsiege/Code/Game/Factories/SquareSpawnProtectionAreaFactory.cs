/*
 * Creates a static object that shows the hrchy_cell frame from the buildings_and_misc atlas. The
 * object is parented to the given container and placed at a cell of the hierarchical battle-map
 * grid. The caller gets back its SpriteRenderer.
 */
using UnityEngine;

public class SquareSpawnProtectionAreaFactory {

    public SquareSpawnProtectionAreaFactory() {

    }

    public SpriteRenderer createSquareProtection( Transform container, int bigCx, int bigCy ) {
        Sprite _selectionSquare = getSprite();
        GameObject gameObject = new GameObject();
        gameObject.isStatic = true;
        Transform selfT = gameObject.transform;
        SpriteRenderer squareProtectionSpriteRenderer = selfT.gameObject.AddComponent<SpriteRenderer>();
        squareProtectionSpriteRenderer.sprite = _selectionSquare;
        selfT.parent = container;
        // The square uses the fixed sorting order 9 on the Items layer. It is positioned with
        // BATTLE_MAP_HRCHY_GRID_SPACE, not the ordinary battle-map grid spacing.
        squareProtectionSpriteRenderer.sortingOrder = 9;
        squareProtectionSpriteRenderer.sortingLayerName = "Items";
        Vector2 pos = GridExtensions.gridSpaceToWorldSpace( bigCx, bigCy, Constants.BATTLE_MAP_HRCHY_GRID_SPACE );
        selfT.setPosition( pos );
        return squareProtectionSpriteRenderer;
    }

    private Sprite getSprite() {
        SpriteInfo spriteInfo = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo( "buildings_and_misc" );
        return SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName( "hrchy_cell", spriteInfo.fileName );
    }
}
