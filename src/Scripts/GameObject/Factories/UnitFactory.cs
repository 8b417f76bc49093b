/*
 * Produces battle units from a pooled Unit prefab. The constructor sets up the shared unit pool,
 * allowing up to 200 objects with none pre-created. createUnit takes an object from the pool and
 * builds its weapon, combat-range behavior and target-search policy from the UnitModel. It then
 * offsets the sprite and attaches or reuses an HP bar. A recycled flag on the Unit component
 * records whether the pooled object already carries its HP bar, so the first use creates one and
 * later uses find it again. The range-indicator helpers follow the same create-or-reuse pattern,
 * looking up children by name.
 */
using UnityEngine;

/// <summary>
/// Instantiate Unit Prefab from the pool and initialize corresponding component
/// </summary>
public class UnitFactory
{
    public const int TEST_HERO_ID = 9999999;
    const int POOL_MAX_SIZE = 200;
    const int POOL_STARTS_OBJECTS = 0;
    BattleMap world;
    Sprite sprite;
    GameObject unitRef;
    ComplementFactory complementFactory;
    GameObject refPrefab;

    public UnitFactory(BattleMap world, ComplementFactory complementFactory, Transform container)
    {

        this.world = world;
        this.complementFactory = complementFactory;

        refPrefab = Resources.Load<GameObject>("items/units/Unit");
        PoolSystem.initUnitPrefabPool(refPrefab, container, POOL_MAX_SIZE, POOL_STARTS_OBJECTS);
    }

    public Unit createUnit(UnitModel unitModel, Team team, int id)
    {
        
        GameObject newUnit = null;
        // The pool may return a fresh object or a previously used one; either way the Unit
        // component is fetched from it.
        newUnit = PoolSystem.unitPrefabPool.newObject();
        newUnit.name = unitModel.Name;
        Unit unit = newUnit.GetComponent<Unit>();
        
        // This must be read before the flag is set below. It decides whether setHPBarProperties
        // searches for an existing HP bar or creates a new one.
        bool wasUnitRecycled = unit.recycled;
        TID tid = unitModel.TID;
        unit = initUnitComponent(tid, newUnit, team, unitModel, unit, id);
        
        
        // The sprite child is shifted so the unit lines up with its cells. The same offset is
        // later subtracted from the HP bar position.
        Transform spriteTransform = newUnit.transform.FindChild("Sprite");
        SpriteRenderer spriteRenderer = spriteTransform.GetComponent<SpriteRenderer>();        
        Vector3 spritePosition = getSpriteLocalPosition(unitModel.Width, unitModel.Height, spriteRenderer.sprite, unitModel);
        spriteTransform.localPosition = spritePosition;
        setHPBarProperties(wasUnitRecycled, false, newUnit.transform, unit, team, spritePosition);
        
        // Marks the object so that the next time the pool hands it out, the HP bar created now is
        // reused rather than duplicated.
        unit.recycled = true;
        return unit;

        
    }
    /// <summary>
    /// On a recycled unit, reuses its HPBar child; otherwise asks the complement factory for a new
    /// bar. It then positions the bar, subtracts the sprite's local offset and colors it by team.
    /// </summary>
    void setHPBarProperties(bool wasUnitRecycled, bool newUnitIsHero, Transform unitT, Unit unit, Team team, Vector3 spriteLocalPos)
    {
        GameObject hpBarGO = null;

        if(wasUnitRecycled)
        {
            Transform _hpBarTransform = unitT.Search<Transform>("HPBar");
            hpBarGO = _hpBarTransform.gameObject;
        }
        else
        {            
            hpBarGO = complementFactory.createHPBar(newUnitIsHero);
        }        
        complementFactory.setHPBarPosition(unitT, unit, hpBarGO, true, newUnitIsHero);
        hpBarGO.transform.localPosition -= spriteLocalPos;
        complementFactory.setHPBarColor(hpBarGO.transform, team);        
    }


    /// <summary>
    /// Only repositions the Sprite child using getSpriteLocalPosition and returns its transform;
    /// the team argument is not read.
    /// </summary>
    Transform setTeamColor(GameObject unitStructure, UnitModel unitModel, Team team)
    {

        Transform spriteTransform = unitStructure.transform.FindChild("Sprite");
        SpriteRenderer spriteRenderer = spriteTransform.GetComponent<SpriteRenderer>();

        spriteTransform.localPosition = getSpriteLocalPosition(unitModel.Width, unitModel.Height, spriteRenderer.sprite, unitModel);

        return spriteTransform;
    }


    /// <summary>
    /// Worked example: a cellWidth of 2 gives x = one tile width minus half a tile width, and y =
    /// minus one tile height. The sprite and unitModel arguments are not read.
    /// </summary>
    public Vector3 getSpriteLocalPosition(int cellWidth, int cellHeight, Sprite sprite, UnitModel unitModel)
    {
        float width = cellWidth / 2f * Constants.BATTLE_MAP_TILE_SIZE_X - Constants.HALF_TILE_SIZE_X;
        float height = cellWidth / 2f * Constants.BATTLE_MAP_TILE_SIZE_Y;

        Vector3 newPosition = new Vector3(width, -height, 0);
        return newPosition;
    }

    /// <summary>
    /// Chooses the weapon from the model. With no projectile, a zero damage radius gives a sword
    /// and a nonzero radius gives an area weapon; any projectile gives an arch weapon. An
    /// AttackCount of zero or less becomes int.MaxValue for both count arguments.
    /// </summary>
    Unit initUnitComponent(TID tid, GameObject gameObject, Team team, UnitModel unitModel, Unit unit, int id)
    {
        Weapon chosenWeapon = null;
        CombatRangeBehavior rangeBehaviour = null;
        IUnitSearchTerminationPolices search = null;

        bool isDefender = team.action == TeamAction.defender;

        int range = unitModel.Hitpoints;
        int damage = unitModel.Damage;
        int effectTID = 0;
        float orbitalTime = unitModel.AttackSpeed;
        string projectile = unitModel.Projectile;

        if (string.IsNullOrEmpty(projectile))
        {
            if (unitModel.DamageRadius == 0)
            {
                chosenWeapon = new WeaponSword(unit, unitModel.AttackCount > 0 ? unitModel.AttackCount : int.MaxValue, unitModel.AttackCount > 0 ? unitModel.AttackCount : int.MaxValue, damage,
                    effectTID, 0, false, orbitalTime);
            }
            else
            {
                // Area damage targets the opposing side: defenders hit attacker units only, while
                // attackers hit defender units and buildings.
                AffectToTeam affectTeam = isDefender ?
                    AffectToTeam.Attacker : AffectToTeam.Defender;

                AffectToEntities affectEntities = isDefender ?
                    AffectToEntities.Unit : AffectToEntities.UnitAndBuilding;

                chosenWeapon = new AoDamageWeapon(unit,
                    unitModel.AttackCount > 0 ? unitModel.AttackCount : int.MaxValue,
                    unitModel.AttackCount > 0 ? unitModel.AttackCount : int.MaxValue,
                    damage, unitModel.DamageRadius, effectTID, 0, false, orbitalTime,
                    GameTriggerRegion.Shape.Circular, 0, false,
                    default(Point), unitModel.Width, unitModel.Height, affectTeam, affectEntities);
            }
        }
        else
        {
            chosenWeapon = new ArchWeapon(unit, damage, effectTID, 0, false);
        }

        // The combat-range string is matched case-insensitively against small, big and archer. If
        // none matches, both the range behavior and the search policy stay null when passed to
        // init. Both melee variants use the melee search policy, while archers get a range-based
        // policy built from AttackRange.
        if (unitModel.MeleeCombatRange.ToLower().Equals("small"))
        {
            rangeBehaviour = new SmallMeleeCombatRange(world, unitModel.Name, unitModel.AggroRange, unitModel.AttackRange);
            search = new MeleeUnitSearchTerminationPolices(unit);
        }
        if (unitModel.MeleeCombatRange.ToLower().Equals("big"))
        {
            rangeBehaviour = new BigMeleeCombatRange(world, unitModel.Name, unitModel.AggroRange, unitModel.AttackRange);
            search = new MeleeUnitSearchTerminationPolices(unit);
        }
        if (unitModel.MeleeCombatRange.ToLower().Equals("archer"))
        {
            rangeBehaviour = new ArcherCombatRange(world, unitModel.Name, unitModel.AggroRange, unitModel.AttackRange, 0);
            search = new RangeUnitSearchTerminationPolices(unit, unitModel.AttackRange);
        }

        unit.init(world, team, unitModel, rangeBehaviour, search, chosenWeapon, range, id);

        return unit;
    }

    /// <summary>
    /// On recycled objects, reuses the AttackRange child; otherwise instantiates the range prefab
    /// at the unit's center and parents it to the unit. Either way the indicator is re-initialised
    /// with the footprint and attack range, linked to the unit and tinted translucent red.
    /// </summary>
    void addAttackRange(GameObject unitStructure, Unit unit, UnitModel unitModel, bool recycled)
    {        
        RangeController attackRange = null;

        if (recycled)
            attackRange = unitStructure.transform.Search<RangeController>("AttackRange");
        else
        {
            GameObject refRangeGO = Resources.Load<GameObject>("items/complements/attackrange/Range");
            GameObject rangeGO = MonoBehaviour.Instantiate(refRangeGO);
            rangeGO.name = "AttackRange";
            CSTransform.setPosition(rangeGO.transform, unit.getCenter());
            rangeGO.transform.parent = unitStructure.transform;
            attackRange = rangeGO.GetComponent<RangeController>();
        }
        

        attackRange.init(unitModel.Width, unitModel.Height, unitModel.AttackRange, 0);
        unit.setAttackRangeRef(attackRange);


        attackRange.setColor(new Color(1f, 0.5f, 0.5f, 0.1f));
    }

    /// <summary>
    /// Same create-or-reuse pattern as addAttackRange, but with the AggroRange child, the model's
    /// aggro range and a translucent white tint.
    /// </summary>
    void addAggroRange(GameObject unitStructure, Unit unit, UnitModel unitModel, bool recycled)
    {
        RangeController aggroRange = null;

        if (recycled)
        {
            aggroRange = unitStructure.transform.Search<RangeController>("AggroRange");
        }
        else
        {
            GameObject refRangeGO = Resources.Load<GameObject>("items/complements/attackrange/Range");
            GameObject rangeGO = MonoBehaviour.Instantiate(refRangeGO);
            rangeGO.name = "AggroRange";
            CSTransform.setPosition(rangeGO.transform, unit.getCenter());
            rangeGO.transform.parent = unitStructure.transform;
            aggroRange = rangeGO.GetComponent<RangeController>();
        }        
        
        aggroRange.init(unitModel.Width, unitModel.Height, unitModel.AggroRange, 0);
        unit.setAggroRangeRef(aggroRange);
                
        aggroRange.setColor(new Color(1f, 1f, 1f, 0.1f));
    }

    void adjustGraphicsByUnit(TID tid, GameObject unit)
    {
    }



    public void clear()
    {
    }


}
