/*
 * Builds the placement cells and the ground sprite for a map entity. createCellController wires up
 * the CellsController found under the entity. createCells then takes one pooled cell per 4x4 block
 * of the entity's footprint and registers its renderer with that controller. updateCellPos later
 * moves those same renderers to the entity's current cell, which works only because it walks the
 * blocks in the identical order. createGround creates or reuses a GroundSprite child and picks its
 * atlas frame and offset from the footprint size.
 */
using UnityEngine;
using System.Collections.Generic;

public class CellsFactory
{
	/// <summary>
	/// Frame names in the buildings_and_misc atlas. createGround picks one by footprint size, and
	/// only the 2x2, 3x3 and 5x5 sizes have an env variant.
	/// </summary>
	public const string hrchy_ground_1x1 = "hrchy_ground_1x1";
	public const string hrchy_ground_2x2 = "hrchy_ground_2x2";
	public const string hrchy_ground_3x3 = "hrchy_ground_3x3";
	public const string hrchy_ground_4x4 = "hrchy_ground_4x4";
	public const string hrchy_ground_5x5 = "hrchy_ground_5x5";
	public const string hrchy_env_ground_2x2 = "hrchy_env_ground_2x2";
	public const string hrchy_env_ground_3x3 = "hrchy_env_ground_3x3";
	public const string hrchy_env_ground_5x5 = "hrchy_env_ground_5x5";

	public CellsFactory ()
	{
	}

	public static void createCellController (BattleMapGameEntity entity)
	{
		// If no Cells child is found, the entity is left unchanged and no listeners are set up.
		Transform cellsPrefab = entity.transform.Search ("Cells");

		if (cellsPrefab != null) {
			// Re-parents the found Cells transform directly under the entity's own transform.
			cellsPrefab.parent = entity.gameObject.transform;

			var cellCtrl = cellsPrefab.GetComponent<CellsController> ();
			cellCtrl.initListeners ();
		}
	}

	public static void createCells (BattleMapGameEntity entity, CellsController cellController)
	{
		Point cell = entity.cell;
		int width = entity.width;
		int height = entity.height;
		Sprite sprite = loadSprite ();

		Transform cellTransform;

		// Places one cell per 4x4 block: width 8 and height 8 give i and j in {0, 4}, so four
		// cells at grid offsets (0,0), (0,4), (4,0) and (4,4). Only the first, at the entity's own
		// cell, becomes the pivot. The offset Point takes i from the height loop as its first
		// coordinate.
		for (int i = 0; i < height; i += 4) {
			for (int j = 0; j < width; j += 4) {
				bool isPivot = i == 0 && j == 0;
				cellTransform = createCell (sprite, isPivot);
				if (isPivot) {
					cellController.setPivot (cellTransform);
				}

				// Converts the block's grid cell to world space with BATTLE_MAP_GRID_SPACE, then
				// nudges it right by the same fixed x offset used in updateCellPos and
				// createGround.
				Vector2 worldCellPos = (cell + new Point (i, j)).gridSpaceToWorldSpace (Constants.BATTLE_MAP_GRID_SPACE) + new Vector2 (0.41250002f, 0);
				cellTransform.setPosition (worldCellPos);

				cellController.addCellSpriteRenderer (cellTransform.GetComponent<SpriteRenderer> ());
			}
		}
	}

	public static void updateCellPos (BattleMapGameEntity entity, CellsController cellController, List<SpriteRenderer> cells)
	{
		Point cell = entity.cell;
		int width = entity.width;
		int height = entity.height;
		Transform cellTransform;

		int v = 0;
		// Walks the same block order as createCells, so cells must be the renderers registered
		// there for the same width and height. A footprint with more blocks than list entries
		// throws on the list index.
		for (int i = 0; i < height; i += 4) {
			for (int j = 0; j < width; j += 4) {
				cellTransform = cells [v++].transform;
				Vector2 worldCellPos = (cell + new Point (i, j)).gridSpaceToWorldSpace (Constants.BATTLE_MAP_GRID_SPACE) + new Vector2 (0.41250002f, 0);
				cellTransform.setPosition (worldCellPos);
			}
		}
	}

	private static Transform createCell (Sprite sprite, bool isPivot)
	{
		GameObject cellObj = PoolSystem.buildingCellPrefabPool.newObject ();

		return cellObj.transform;
	}

	private static Sprite loadSprite ()
	{
		string spriteSheetImageFile = "FullAtlas/buildings_and_misc";

		return SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName ("hrchy_cell", spriteSheetImageFile);
	}

	private static Transform createAndAddPivot (Vector3 localPos, Transform parent)
	{
		Transform pivot = new GameObject ("Pivot").transform;
		pivot.parent = parent;
		pivot.localPosition = localPos;

		return pivot;
	}

	public static Transform createGround (BattleMapGameEntity entity, bool envGround = false)
	{
		int width = entity.getWidth ();
		int height = entity.getHeight ();
		var structTransf = entity.gameObject.transform.Find ("GroundSprite");
		GameObject gameObj = null;
		SpriteRenderer spriteRenderer = null;
		// Reuses an existing direct GroundSprite child, so repeated calls restyle one object
		// instead of adding another.
		if (structTransf == null) {
			gameObj = new GameObject ("GroundSprite");
			spriteRenderer = gameObj.AddComponent<SpriteRenderer> ();
			gameObj.transform.parent = entity.transform;
		} else {
			gameObj = structTransf.gameObject;
			spriteRenderer = gameObj.GetComponent<SpriteRenderer> ();
		}

		// Gives the footprint in 4-cell blocks with integer division, so width 12 gives 3 and
		// width 10 gives 2. Only square footprints of 1 to 5 blocks match a branch; any other,
		// such as 8x12, throws.
		int rightCells = width / 4;
		int upCells = height / 4;

		Vector2 worldCellPos = (entity.cell).gridSpaceToWorldSpace (Constants.BATTLE_MAP_GRID_SPACE) + new Vector2 (0.41250002f, 0);

		var sprite = "";
		// Larger grounds shift right from the entity cell by a per-size x offset: 0.55 for 2x2,
		// 1.1 for 3x3, 1.65 for 4x4 and about 2.2 for 5x5.
		if (rightCells == 1 && upCells == 1) {
			sprite = hrchy_ground_1x1;

			gameObj.transform.setPosition (worldCellPos);
		} else if (rightCells == 2 && upCells == 2) {
			sprite = envGround ? hrchy_env_ground_2x2 : hrchy_ground_2x2;

			gameObj.transform.setPosition (worldCellPos + new Vector2 (0.55f, 0));
		} else if (rightCells == 3 && upCells == 3) {
			sprite = envGround ? hrchy_env_ground_3x3 : hrchy_ground_3x3;

			gameObj.transform.setPosition (worldCellPos + new Vector2 (1.1f, 0));
		} else if (rightCells == 4 && upCells == 4) {
			// There is no env frame for this size, so envGround only changes the sorting layer
			// here.
			sprite = hrchy_ground_4x4;

			gameObj.transform.setPosition (worldCellPos + new Vector2 (1.6500001f, 0));
		} else if (rightCells == 5 && upCells == 5) {
			sprite = envGround ? hrchy_env_ground_5x5 : hrchy_ground_5x5;

			if (!envGround)
				gameObj.transform.setPosition (worldCellPos + new Vector2 (2.2f, -0.09f));
			else {
				gameObj.transform.setPosition (worldCellPos + new Vector2 (2.179483f, 0));
			}
		} else {
			throw new UnityException ("Wrong Ground Path");
		}

		string spriteSheetImageFile = "FullAtlas/buildings_and_misc";
		spriteRenderer.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName (sprite, spriteSheetImageFile);
		spriteRenderer.sortingLayerName = envGround ? "EnvGround" : "BuildingGround";
		// Derives the sorting order from the entity's cell, so ground sprites layer by map
		// position.
		spriteRenderer.sortingOrder = TileUtils.calculateLayerSortingOrder (entity.cell, 160);

		return gameObj.transform;
	}
}
