/*
 * Creates and places the extras shown on map entities: HP bars, a hero level badge, a target
 * cross, moving cells, attack ranges, entity GUI and construction posts. Most pieces are
 * instantiated from Resources prefabs. Instance methods cache the loaded prefab, while the static
 * range helpers load it on every call. Placement methods take an already created object and
 * position it from the entity's Sprite child, so a create call must come before its matching
 * positioning call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ComplementFactory
{
	public ComplementFactory ()
	{
	}

	/// <summary>
	/// Prefab references are loaded from Resources on first use and kept for the life of this
	/// factory instance. Each create call then instantiates a fresh copy.
	/// </summary>
	private GameObject hpbarRef;

	/// <summary>
	/// Hero and normal bars use separate prefabs and cached references. The returned bar stays
	/// unparented until setHPBarPosition attaches it.
	/// </summary>
	public GameObject createHPBar (bool isHero = false)
	{
		GameObject hpbar = null;

		if (isHero) {
			if (heroHpbarRef == null)
				heroHpbarRef = Resources.Load<GameObject> ("items/complements/hpbar/HeroHPBar");

			hpbar = GameObject.Instantiate (heroHpbarRef) as GameObject;
			hpbar.name = "HeroHPBar";
		} else {
			if (hpbarRef == null)
				hpbarRef = Resources.Load<GameObject> ("items/complements/hpbar/HPBar");

			hpbar = GameObject.Instantiate (hpbarRef) as GameObject;
			hpbar.name = "HPBar";
		}

		return hpbar;
	}

	private GameObject heroHpbarRef;

	private GameObject heroLevelBadgeRef;

	public GameObject createHeroLevelBadge ()
	{
		GameObject badge = null;
		if (heroLevelBadgeRef == null) {

			heroLevelBadgeRef = Resources.Load<GameObject> ("items/complements/hero_level_badge/HeroLevelBadge");

		}
		badge = GameObject.Instantiate (heroLevelBadgeRef) as GameObject;
		badge.name = "HeroLevelBadge";
		return badge;
	}

	private GameObject targetCrossRef;

	public GameObject createTargetCross ()
	{
		if (targetCrossRef == null)
			targetCrossRef = Resources.Load<GameObject> ("items/complements/target_cross/TargetCrossSprite");

		GameObject targetCross = GameObject.Instantiate (targetCrossRef) as GameObject;

		targetCross.name = "TargetCrossSprite";
		return targetCross;
	}

	private GameObject constructionPostsRef;

	private GameObject buildingMovingCellRef;

	public GameObject createBuildingMovingCell ()
	{
		if (buildingMovingCellRef == null)
			buildingMovingCellRef = Resources.Load<GameObject> ("items/complements/building_moving_cell/Cells");

		GameObject buildingMovingCell = GameObject.Instantiate (buildingMovingCellRef) as GameObject;

		buildingMovingCell.name = "Cells";

		return buildingMovingCell;
	}

	public void setHPBarPosition (Transform entityStructure, BattleMapGameEntity entity, GameObject hpbar, bool isUnit = false, bool isHero = false)
	{
		// -1 marks a width not yet measured. For heroes, it is measured from the world x positions
		// of two marker children before the bar is re-parented. Other bars fall back below to the
		// bar's x scale times its border's x scale.
		float w = -1;	
		if (isHero) {
			Transform leftLimit = hpbar.transform.Search ("bottomLeftLimit");
			Transform rightLimit = hpbar.transform.Search ("topRightLimit");
			w = (rightLimit.position.x - leftLimit.position.x);
		}

		Transform spriteTransform = entityStructure.Search ("Sprite");
		SpriteRenderer spriteRenderer = spriteTransform.GetComponent<SpriteRenderer> ();

		Transform hpBarTransform = hpbar.transform;
		Transform borderTransform = hpBarTransform.Search ("HPBarBorderSprite");

		Sprite sprite = spriteRenderer.sprite;
		float spriteHeight = sprite.bounds.size.y;
		Vector2 position = spriteTransform.getLocalPosition ();

		// Passing false keeps the prefab's local values, so the local position set below is
		// relative to entityStructure.
		hpBarTransform.SetParent (entityStructure, false);

		if (w == -1) {
			float cens = hpBarTransform.getLocalScaleX ();
			float borderScale = borderTransform.localScale.x;
			// For example, bar scale 1 and border scale 0.9 give w 0.9, which later shifts a
			// non-hero bar left by 0.2.
			w = cens * borderScale;
		}

		float offsetY = 0;
		if (!isUnit) {
			offsetY = 0.1f;
		} else {
			offsetY = -0.05f;
		}

		// Places the bar at the sprite's local position raised by the sprite's full height, then
		// 0.1 higher for buildings or 0.05 lower for units.
		position.y += spriteHeight;

		if (isHero) {
			hpBarTransform.setLocalPosition (position + new Vector2 (0, offsetY));
		} else {
			hpBarTransform.setLocalPosition (position + new Vector2 (-w / 4.5f, offsetY));
		}

		entity.setHPBar ();
	}

	public void setHPBarColor (Transform hpBar, Team team)
	{
		Image hpbarHitPointsImage = hpBar.FindChild ("HPBarHitPointsSprite").GetComponent<Image> ();

		// Bars of attacking teams are green, and every other team action gets red.
		if (team.action == TeamAction.attack) {
			hpbarHitPointsImage.color = new Color (0, 1, 0);
		} else {
			hpbarHitPointsImage.color = new Color (1, 0, 0);
		}
	}

	public void setHeroLevelBadgePosition (Transform entityStructure, BattleMapGameEntity entity, GameObject heroLevelBadge)
	{
		GameObject badgeRef = null;

		if (badgeRef == null) {
			badgeRef = Resources.Load<GameObject> ("items/complements/hero_level_badge/HeroLevelBadge");
		}

		Transform spriteTransform = entityStructure.Search ("Sprite");
		SpriteRenderer spriteRenderer = spriteTransform.GetComponent<SpriteRenderer> ();

		Transform heroLevelBadgeTransform = heroLevelBadge.transform;
		Transform iconTransform = heroLevelBadgeTransform.Search ("LevelBadgeSprite");

		Sprite sprite = spriteRenderer.sprite;
		float spriteHeight = sprite.bounds.size.y;
		// Unlike the HP bar, this works in world positions. The badge is attached with .parent,
		// which keeps its world position, and is then placed in world space.
		Vector2 position = spriteTransform.getPosition ();

		heroLevelBadgeTransform.parent = entityStructure.transform;

		float scale = heroLevelBadgeTransform.getLocalScaleX ();

		float levelBadgeSpriteComponentWidth = iconTransform.GetComponent<SpriteRenderer> ().sprite.bounds.size.x;

		// Takes the badge width as its x scale times the icon sprite's width. With scale 0.5 and
		// width 1, the badge moves left by 0.25 + 0.2 = 0.45 from the sprite's top.
		float w = scale * levelBadgeSpriteComponentWidth;

		position.y += spriteHeight;	
		heroLevelBadgeTransform.setPosition (position + new Vector2 (-w / 2 + -0.20f, 0));
	}


	/// <summary>
	/// Loads the prefab on every call and returns its controller unparented and uninitialised.
	/// Callers such as EffectImageFactory parent and init it.
	/// </summary>
	public static RangeController createRange ()
	{
		GameObject rangeRef = Resources.Load<GameObject> ("items/complements/attackrange/Range");

		GameObject range = GameObject.Instantiate (rangeRef) as GameObject;
		range.name = "Range";

		RangeController rangeController = range.GetComponent<RangeController> ();
		return rangeController;
	}

	public static void addRange (GameObject structure, BattleMapGameEntity entity, ICommonModel commonModel)
	{
		Transform guiTransform = structure.transform.Search<Transform> ("GUI");

		GameObject rangeRef = Resources.Load<GameObject> ("items/complements/attackrange/Range");

		GameObject range = GameObject.Instantiate (rangeRef) as GameObject;
		range.name = "Range";
		// Sets the world position before parenting. Assigning parent keeps that world position, so
		// the range stays centred on the entity.
		range.transform.setPosition (entity.getCenter ());

		if (guiTransform != null) {
			range.transform.parent = guiTransform;
		} else {
			range.transform.parent = structure.transform;
		}

		RangeController rangeController = range.GetComponent<RangeController> ();
		// Sizes the range from the model's block size and its max and min range, then registers it
		// on the entity's controller.
		rangeController.init (commonModel.getBlockSize ().x, commonModel.getBlockSize ().y, commonModel.getMaxRange (), commonModel.getMinRange ());

		entity.getController ().setAttackRangeRef (rangeController);
	}

	public static RangeController createRangeCone ()
	{
		GameObject rangeRef = Resources.Load<GameObject> ("items/complements/attackrange/RangeCone");
		
		GameObject range = GameObject.Instantiate (rangeRef) as GameObject;
		range.name = "Range";
		
		RangeController rangeController = range.GetComponent<RangeController> ();
		return rangeController;
	}

	/// <summary>
	/// Expects an existing EntityGUI child and only binds its BHUD children to the entity. With
	/// regListeners false, it does nothing.
	/// </summary>
	public static void attachVillageEntityGUI (GameObject gameObj, BattleMapGameEntity entity, bool regListeners = true)
	{
		if (regListeners) {
			BHUD[] hudss = gameObj.transform.Find ("EntityGUI").gameObject.GetComponentsInChildren<BHUD> ();
			for (int i = 0; i < hudss.Length; i++) {
				hudss [i].setBuildingAndRegisterListeners (entity);
			}
		}
	}

	/// <summary>
	/// Instantiates a new EntityGUI under the object at local (0, 0), then optionally binds each
	/// BHUD inside it to the entity.
	/// </summary>
	public static void attachAttackEntityGUI (GameObject gameObj, BattleMapGameEntity entity, bool regListeners = true)
	{
		GameObject entityGUIRef = Resources.Load<GameObject> ("items/complements/AttackEntityGUI");
		
		GameObject entityGUI = GameObject.Instantiate (entityGUIRef) as GameObject;
		entityGUI.name = "EntityGUI";
		entityGUI.transform.SetParent (gameObj.transform);
		entityGUI.transform.setLocalPosition (0, 0);

		if (regListeners) {
			BHUD[] hudss = entityGUI.GetComponentsInChildren<BHUD> ();
			for (int i = 0; i < hudss.Length; i++) {
				hudss [i].setBuildingAndRegisterListeners (entity);
			}
		}
	}

	public void initConstructionPost (BattleMapGameEntity entity)
	{
		// Does nothing when Search finds no ConstructingPosts component on the entity.
		ConstructionPoleController constPoleController = entity.transform.Search<ConstructionPoleController> ("ConstructingPosts");
		if (constPoleController != null) {
			constPoleController.initListeners (entity.getController ());
		}
	}

	public void setupConstructionPosts (BattleMapGameEntity entity, ConstructionPoleController constPoleController)
	{
		// Places the post group below the entity centre by half the collision height plus one
		// cell, converted from cells to world distance.
		Vector2 conversion = TileUtils.convertCellInUnitDist (new Point (0, entity.cellsCollH / 2 + 1));
		constPoleController.transform.setPosition (entity.getCenter () - conversion);
		float structLevel = entity.cellsCollW / 4F;
		// cellsCollW 8 gives 2.0 and two posts; 12 gives 3.0 and four.
		int numOfPosts = structLevel <= 2 ? 2 : 4;

		float postSpriteCorrection = 0.19f;
		float postSpriteCorrectionUp = 0.31f;
		Transform post;
		for (int p = 0; p < numOfPosts; p++) {
			post = PoolSystem.buildingConstructionPolesPrefabPool.newObject ().transform;
			post.SetParent (constPoleController.transform);
			constPoleController.addPole (post);

			// Mirrors even posts to the left with x scale -1, while odd ones face right. Traced:
			// p0 x -0.19, p1 0.19, p2 -0.38 - 0.38 = -0.76, p3 0.76, with y 0 for the first pair
			// and 0.31 for the second.
			int scaleSign = p % 2 == 0 ? -1 : 1;
			post.setScale (scaleSign, 1, 1);
			post.localPosition = new Vector3 (scaleSign * postSpriteCorrection * ((p / 2) + 1) + scaleSign * (postSpriteCorrection * 2 * (p > 1 ? 1 : 0)), postSpriteCorrectionUp * (p / 2), 1);
			// Enables the child renderer explicitly on each post taken from the pool.
			post.GetComponentInChildren<SpriteRenderer> ().enabled = true;
		}
	}

}
