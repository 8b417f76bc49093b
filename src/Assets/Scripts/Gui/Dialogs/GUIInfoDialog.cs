/*
 * Fills a building info panel from a map entity. Awake looks up the description text, the picture
 * and three counter bars by fixed child paths, and updateData then refreshes the header, picture,
 * counters, bottom section and description, in that order. The protected _isUpgrade flag is never
 * set here. It switches every counter between the building's present state and a current,
 * next-level and last-level progression, and it hides the description. updateRightTop fills bars
 * from slot 0 upward according to the building's TID and hides the ones it left unused, so at most
 * three values appear. The three section methods are virtual, so a derived dialog can replace any
 * of them.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class GUIInfoDialog : GUIBuildingDialog
{
    /// <summary>
    /// Resolved once in Awake. If a child path is missing from the prefab, transform.Find returns
    /// null and Awake throws on GetComponent.
    /// </summary>
    protected TMPro.TextMeshProUGUI _description;
    protected Image _image;
    /// <summary>
    /// Three counter rows in fixed order; updateRightTop writes them starting at index 0.
    /// </summary>
    protected GUIFieldBarForDialogs[] _bar;
    /// <summary>
    /// Next free counter slot while updateRightTop runs; afterwards it equals the number of bars
    /// shown.
    /// </summary>
    protected int _barIndex;
    /// <summary>
    /// When true, counters show current/next/last-level values and the description is hidden; when
    /// false, they show the building's present state.
    /// </summary>
    protected bool _isUpgrade;

    protected override void Awake()
    {
        base.Awake();

        _description = transform.Find("Dialog/Content/Bot/Description").GetComponent<TMPro.TextMeshProUGUI>();
        _image       = transform.Find("Dialog/Content/LeftTop/Image").GetComponent<Image>();

        // Each bar is initialised once here; later refreshes only call updateData on it.
        _bar = new GUIFieldBarForDialogs[3];

        _bar[0] = transform.Find("Dialog/Content/RightTop/Counter1").GetComponent<GUIFieldBarForDialogs>();
        _bar[0].init();

        _bar[1] = transform.Find("Dialog/Content/RightTop/Counter2").GetComponent<GUIFieldBarForDialogs>();
        _bar[1].init();

        _bar[2] = transform.Find("Dialog/Content/RightTop/Counter3").GetComponent<GUIFieldBarForDialogs>();
        _bar[2].init();
    }

    public override void updateData(BattleMapGameEntity entity)
    {
        // The header and several counter branches read _bmEntity rather than the entity argument,
        // so both must refer to the same building for the panel to be consistent.
        base.updateData(entity);

        if (_headerText != null)
        {
            var building    = TextModel.findByNameAndReplaceLbs(_bmEntity.getCommonModel().getNameTID());
            // Example: a resolved name "Gold Mine" at level 3 gives "Gold Mine ( Level 3 )".
            _headerText.text = building + " ( Level " + _bmEntity.getCommonModel().getLevel() + " )";
        }

        updateLeftTop(entity);
        updateRightTop(entity);
        updateBot(entity);

        // The description text is shown only in info mode.
        if (!_isUpgrade)
        {
            _description.enabled = true;
            _description.text = _bmEntity.getCommonModel().getDescription();
        }
        else
        {
            _description.enabled = false;
        }
    }

    public virtual void updateLeftTop(BattleMapGameEntity entity)
    {
        // The sprite info is looked up by the base export name to find the atlas file, and the
        // frame is then taken from that file by the full export name.
        var sprInfo = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo(entity.getCommonModel().getExportNameBase());

        Sprite spr = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(entity.getCommonModel().getExportName(), sprInfo.fileName);

        _image.sprite = spr;
    }

    public virtual void updateRightTop(BattleMapGameEntity entity)
    {
        // All bars are reactivated first. The loop at the end hides the ones this call did not
        // fill, so rows from a previously shown building do not linger.
        for (int i = 0; i < 3; ++i)
        {
            _bar[i].gameObject.SetActive(true);
        }

        _barIndex = 0;

        ICommonModel modelLvlCurr = entity.getCommonModel();
        ICommonModel modelLvlNext = modelLvlCurr.getNextLevel();
        ICommonModel modelLvlLast = modelLvlCurr.getLastLevel();

        string imgURL = "";
        string title = "";
        string suffix = "";

        int current = 0;
        int next = 0;
        int max = 0;

        // Every building except the army camp gets a hit-point bar in slot 0. Its resource or
        // combat bars therefore land in slot 1 and later, while the army camp's troop bar takes
        // slot 0.
        if (entity.getCommonModel().getTID() != TID.TID_BUILDING_ARMY_CAMP)
        {
            imgURL = "gui/Dialogs/Icons/Hp";

            // In upgrade mode the bar runs up to the last level's HP, e.g. 400 now, 450 next, 900
            // last. In info mode max is the current HP, so current equals max.
            if (_isUpgrade)
            {
                current = modelLvlCurr.getHitPoints();
                next = modelLvlNext.getHitPoints();
                max = modelLvlLast.getHitPoints();
            }
            else
            {
                current = modelLvlCurr.getHitPoints();
                next = modelLvlNext.getHitPoints();
                max = modelLvlCurr.getHitPoints();
            }

            title = "Hitpoints:";
            suffix = string.Empty;
            _bar[_barIndex++].updateData(title, imgURL, current, max, next, _isUpgrade);

        }

        // Adds one or two more bars by TID. TIDs not listed add none, leaving only the hit-point
        // bar.
        switch (entity.getCommonModel().getTID())
        {
            case TID.TID_BUILDING_TOWN_HALL:
            case TID.TID_BUILDING_FOOD_STORAGE:
            case TID.TID_BUILDING_GOLD_STORAGE:
            case TID.TID_BUILDING_MANA_STORAGE:
            case TID.TID_BUILDING_STONE_STORAGE:


                // These TIDs are expected to be BuildingResource entities; the cast throws
                // InvalidCastException otherwise.
                BuildingResource bR = (BuildingResource)_bmEntity;
                BuildingModel buildingModelLvlCurr = bR.buildingModel;
                BuildingModel buildingModelLvlNext = buildingModelLvlCurr.getBMNextLevel();
                BuildingModel buildingModelLvlLast = buildingModelLvlCurr.getBMLastLevel();

                // The lower-cased resource name only builds the icon path, e.g. a resource named
                // GOLD gives "gui/Dialogs/Icons/goldStorageCapacity". The title is replaced with
                // "Storage:" before use.
                title = bR.getResource().ToString().ToLower();
                imgURL = "gui/Dialogs/Icons/" + title + "StorageCapacity";

                if (!_isUpgrade)
                {
                    // Info mode shows the stored amount against the collector's capacity, with no
                    // next value.
                    current = bR.getCollector().getAmount();
                    next = 0;
                    max = bR.getCollector().getMaxCapacity();
                }
                else
                {
                    current = bR.getCollector().getMaxCapacity();

                    // Next and last capacities take the first non-zero value of gold, food and
                    // mana storage. If all three are 0, the value stays 0.
                    next = buildingModelLvlNext.MaxStoredGold;

                    if (next == 0)
                        next = buildingModelLvlNext.MaxStoredFood;

                    if (next == 0)
                        next = buildingModelLvlNext.MaxMana;

                    max = buildingModelLvlLast.MaxStoredGold;

                    if (max == 0)
                        max = buildingModelLvlLast.MaxStoredFood;

                    if (max == 0)
                        max = buildingModelLvlLast.MaxMana;
                }

                title = "Storage:";
                _bar[_barIndex++].updateData(title, imgURL, current, max, next, _isUpgrade);

                break;
            case TID.TID_BUILDING_FOOD_COLLECTOR:
            case TID.TID_BUILDING_GOLD_MINE:
                // Collectors fill two bars, capacity and production. Together with the hit-point
                // bar this uses all three slots.
                BuildingResource bG = (BuildingResource)_bmEntity;
                BuildingModel buildingModelLvlCurrBG = bG.buildingModel;
                BuildingModel buildingModelLvlNextBG = buildingModelLvlCurrBG.getBMNextLevel();
                BuildingModel buildingModelLvlLastBG = buildingModelLvlCurrBG.getBMLastLevel();

                title = entity.getCommonModel().getResourceProduced().ToString().ToLower();
                imgURL = "gui/Dialogs/Icons/" + title + "StorageCapacity";

                if (!_isUpgrade)
                {
                    current = bG.getCollector().getAmount();
                    next = 0;
                    max = bG.getCollector().getMaxCapacity();
                }
                else
                {
                    current = bG.getCollector().getMaxCapacity();

                    next = buildingModelLvlNextBG.ResourceMax;

                    max = buildingModelLvlLastBG.ResourceMax;
                }

                title = "Capacity:";
                _bar[_barIndex++].updateData(title, imgURL, current, max, next, _isUpgrade);

                title = entity.getCommonModel().getResourceProduced().ToString().ToLower();
                imgURL = "gui/Dialogs/Icons/" + title + "Production";

                // The production bar uses current, next-level and last-level per-hour values in
                // both modes, with a "Per Hour" suffix.
                current = entity.getCommonModel().getResourcePerHour();
                next = buildingModelLvlNextBG.ResourcePerHour;
                max = buildingModelLvlLastBG.ResourcePerHour;

                title = "Production:";
                suffix = "Per Hour";

                _bar[_barIndex++].updateData(title, imgURL, current, max, next, _isUpgrade, suffix);

                break; ;
            case TID.TID_BUILDING_BARRACK:
                title = EResource.POBLATION.ToString().ToLower();
                imgURL = "gui/Dialogs/Icons/" + title + "Production";

                Barrack _barracks = (Barrack)_bmEntity;
                BuildingModel buildingModelLvlCurrBarrack = _barracks.buildingModel;
                BuildingModel buildingModelLvlNextBarrack = buildingModelLvlCurrBarrack.getBMNextLevel();
                BuildingModel buildingModelLvlLastBarrack = buildingModelLvlCurrBarrack.getBMLastLevel();

                if (!_isUpgrade)
                {
                    // Current capacity counts only while the production manager reports production
                    // on for this building's ID; otherwise the bar shows 0.
                    current = 0;

                    if (Singleton<UnitProductionManager>.Instance.isProductionOn(_bmEntity.getID()))
                    {
                        current = _barracks.getCapacity().getCapacity();
                    }
                    next = 0;
                    max = _barracks.getCapacity().getMaxCapacity();

                    next = 0;
                    max = _barracks.getCapacity().getMaxCapacity();
                }
                else
                {
                    current = _barracks.getCapacity().getMaxCapacity();

                    next = buildingModelLvlNextBarrack.UnitProduction;

                    max = buildingModelLvlLastBarrack.UnitProduction;

                }

                title = "Production:";

                _bar[_barIndex++].updateData(title, imgURL, current, max, next, _isUpgrade);

                break;
            case TID.TID_BUILDING_DEFENSE_ARMY:

                imgURL = "gui/Dialogs/Icons/troops";

                DefenseArmy _defArmy = (DefenseArmy)_bmEntity;
                BuildingModel buildingModelLvlCurrDefArm = _defArmy.buildingModel;
                BuildingModel buildingModelLvlNextDefArm = buildingModelLvlCurrDefArm.getBMNextLevel();
                BuildingModel buildingModelLvlLastDefArm = buildingModelLvlCurrDefArm.getBMLastLevel();

                {
                    // Defense army shows housing space progression whichever mode is active.
                    current = buildingModelLvlCurrDefArm.HousingSpace;

                    next = buildingModelLvlNextDefArm.HousingSpace;

                    max = buildingModelLvlLastDefArm.HousingSpace;
                }

                title = "Troops:";

                _bar[_barIndex++].updateData(title, imgURL, current, max, next, _isUpgrade);

                break;
            case TID.TID_BUILDING_ARMY_CAMP:
                title = entity.getCommonModel().getResourceProduced().ToString().ToLower();
                imgURL = "gui/Dialogs/Icons/" + title + "StorageCapacity";

                if (!_isUpgrade)
                {
                    // In info mode the army camp shows the player's overall population current and
                    // maximum, with next equal to current.
                    current = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.POBLATION);
                    next = current;
                    max = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.POBLATION);
                }
                else
                {
                    ArmyCamp _armyCamp = (ArmyCamp)_bmEntity;
                    BuildingModel buildingModelLvlCurrAC = _armyCamp.buildingModel;
                    BuildingModel buildingModelLvlNextAC = buildingModelLvlCurrAC.getBMNextLevel();
                    BuildingModel buildingModelLvlLastAC = buildingModelLvlCurrAC.getBMLastLevel();

                    current = buildingModelLvlCurrAC.HousingSpace;
                    next    = buildingModelLvlNextAC.HousingSpace;
                    max     = buildingModelLvlLastAC.HousingSpace;

                }
                title = "Troops:";
                _bar[_barIndex++].updateData(title, imgURL, current, max, next, _isUpgrade);

                break;
            case TID.TID_BUILDING_ARCHER_TOWER:
            case TID.TID_BUILDING_WAVE_TOWER:
                Building _defTower = (Building)_bmEntity;
                BuildingModel buildingModelLvlCurrDefT = _defTower.buildingModel;
                BuildingModel buildingModelLvlNextDefT = buildingModelLvlCurrDefT.getBMNextLevel();
                BuildingModel buildingModelLvlLastDefT = buildingModelLvlCurrDefT.getBMLastLevel();

                imgURL = "gui/Dialogs/ItemsInventory/atk";
                // The damage bar shows damage per attack-speed unit, rounded to an int, e.g.
                // Damage 40 and AttackSpeed 2 show 20 with a " DPS" suffix.
                current = Mathf.RoundToInt(buildingModelLvlCurrDefT.Damage / buildingModelLvlCurrDefT.AttackSpeed);

                next = Mathf.RoundToInt(buildingModelLvlNextDefT.Damage / buildingModelLvlNextDefT.AttackSpeed);

                max = Mathf.RoundToInt(buildingModelLvlLastDefT.Damage / buildingModelLvlLastDefT.AttackSpeed);

                title = "Damage:";
                suffix = string.Empty;
                _bar[_barIndex++].updateData(title, imgURL, current, max, next, _isUpgrade, " DPS");

                break;
        }

        // Hides the slots from _barIndex to 2, e.g. a plain building with only hit points hides
        // bars 1 and 2.
        if (_barIndex < 3)
            for (int i = _barIndex; i < 3; ++i)
            {
                _bar[i].gameObject.SetActive(false);
            }

    }

    public void updateRightTopByBuilding(BattleMapGameEntity entity)
    {


    }


    /// <summary>
    /// Empty here; a derived dialog supplies the bottom section.
    /// </summary>
    public virtual void updateBot(BattleMapGameEntity entity)
    { }
}
