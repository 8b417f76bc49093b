/*
 * Fills one stat row of an info panel: a localized label, an icon, the current value and, while an
 * upgrade is shown, the change the next level brings. init caches the four child widgets and must
 * run before updateData. updateData reads the value for the given field type from the model, and
 * from model.getNextLevel() when upgrading, formats both with any unit suffix and passes the
 * strings to setData. setData resolves the icon through getNameImageFromEIndoDataField and the
 * label from the type's name, and blanks the icon and label for EMPTY_SPACE.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIInfoDataField : MonoBehaviour
{
    /// <summary>
    /// Child widgets found by name in init; every update writes to them, so init must have run
    /// first.
    /// </summary>
    private TextMeshProUGUI _fieldText;
    private TextMeshProUGUI _fieldAmount;
    private TextMeshProUGUI _fieldUpgradeAmount;
    private Image _fieldImage;

    public void init()
    {
        _fieldText = this.transform.Find("FieldText").GetComponent<TextMeshProUGUI>();
        _fieldAmount = this.transform.Find("FieldAmount").GetComponent<TextMeshProUGUI>();
        // The upgrade text is a child of FieldAmount, so deactivating the amount object would hide
        // it too.
        _fieldUpgradeAmount = this.transform.Find("FieldAmount/FieldUpgradeAmount").GetComponent<TextMeshProUGUI>();
        _fieldImage = this.transform.Find("FieldImage").GetComponent<Image>();
    }

    /// <summary>
    /// The type must fit the model: unit fields cast to UnitModel, spell fields to SpellModel,
    /// building fields to BuildingModel and trap fields to TrapModel. With another model the as
    /// cast yields null and the property read throws. While isUpgrading is true, getNextLevel()
    /// must return a model of the same subtype, as it is read with no check.
    /// </summary>
    public void updateData(EINFO_DATA_FIELD type, ICommonModel model, bool isUpgrading = false)
    {
        // A type without a case, such as STONE_STORAGE, keeps these defaults, so its row shows the
        // label and icon with a blank amount and no change.
        string textToPut = string.Empty;
        // updatedAmount is the current value and upgradeAmount the next level's; both stay 0
        // unless a case sets them.
        float updatedAmount = 0;
        string upgradeAmounString = string.Empty;
        float upgradeAmount = 0;
        string charString = string.Empty;

        switch (type)
        {
            case EINFO_DATA_FIELD.HP:
                updatedAmount = model.getHitPoints();
                // Plain ToString uses the current culture, so 1.5 may show as 1,5.
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = model.getNextLevel().getHitPoints();
                }
                break;
            case EINFO_DATA_FIELD.DMG:
                // Shown damage is damage times attack speed, so 20 and 1.5 give 30; the next
                // level's value is built the same way.
                updatedAmount = model.getDamage() * model.getAttackSpeed();
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = model.getNextLevel().getDamage() * model.getNextLevel().getAttackSpeed();
                }
                break;
            case EINFO_DATA_FIELD.DIE_DMG:
                updatedAmount = (model as UnitModel).DieDamage;
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as UnitModel).DieDamage;
                }
                break;
            case EINFO_DATA_FIELD.TRAINING_COST:
                updatedAmount = (model as UnitModel).TrainingCost;
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as UnitModel).TrainingCost;
                }
                break;
            case EINFO_DATA_FIELD.SIZE:
                // Read through the common model interface, so any model works here, unlike
                // HOUSING_SPACE, which needs a BuildingModel.
                updatedAmount = model.getHousingSpace();
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = model.getNextLevel().getHousingSpace();
                }
                break;
            case EINFO_DATA_FIELD.RANGE:
                updatedAmount = model.getMaxRange();
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = model.getNextLevel().getMaxRange();
                }
                break;
            case EINFO_DATA_FIELD.FAVORITE_TARGET:
                // No next-level value is read for this field, so no change is shown; an empty name
                // falls back to the word any.
                string favoriteTarget = (model as UnitModel).PreferedTargetBuildingClass.ToString();
                textToPut = string.IsNullOrEmpty(favoriteTarget) ? "any" : favoriteTarget;
                break;
            case EINFO_DATA_FIELD.TRAINING_TIME:
                updatedAmount = (model as UnitModel).TrainingTime;
                // Only the current time is formatted as a time string; the change is still the raw
                // difference of the two values.
                textToPut = TimeUtils.getTimeString(updatedAmount, false, 1);
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as UnitModel).TrainingTime;
                }
                break;
            case EINFO_DATA_FIELD.MOVEMENT_SPEED:
                updatedAmount = (model as UnitModel).Speed;
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as UnitModel).Speed;
                }
                break;
            case EINFO_DATA_FIELD.RADIUS:
                // Reads the same max range as RANGE; the two rows differ only in label and icon.
                updatedAmount = model.getMaxRange();
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = model.getNextLevel().getMaxRange();
                }
                break;
            case EINFO_DATA_FIELD.MANA_COST:
                updatedAmount = (model as SpellModel).ManaCost;
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as SpellModel).ManaCost;
                }
                break;
            case EINFO_DATA_FIELD.HEAL_PER_SEC:
                // Negated so a negative damage value shows as positive: -40 shows as 40, and a
                // next level of -50 shows as +10.
                updatedAmount = (model as SpellModel).UnitDamage * -1;
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as SpellModel).UnitDamage * -1;
                }
                break;
            case EINFO_DATA_FIELD.DURATION:
                updatedAmount = model.getDuration();
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = model.getNextLevel().getDuration();
                }
                // The s suffix goes on both the value and the change, e.g. 10s and +2s.
                charString = "s";
                break;
            case EINFO_DATA_FIELD.BUFF_DURATION:
                updatedAmount = (model as SpellModel).BuffTime;
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as SpellModel).BuffTime;
                }
                charString = "s";
                break;
            case EINFO_DATA_FIELD.NUMBER_UNITS:
                updatedAmount = (model as SpellModel).MaxUnits;
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as SpellModel).MaxUnits;
                }
                break;
            case EINFO_DATA_FIELD.DAMAGE_INCREASE:
                // DAMAGE_INCREASE and DAMAGE_TAKEN_DECREASE both read DamageReducePC as a
                // percentage, e.g. 20 then 25 shows 20% with +5%; only their labels differ.
                updatedAmount = (model as SpellModel).DamageReducePC;
                charString = "%";
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as SpellModel).DamageReducePC;
                }
                break;
            case EINFO_DATA_FIELD.DAMAGE_TAKEN_DECREASE:
                updatedAmount = (model as SpellModel).DamageReducePC;
                charString = "%";
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as SpellModel).DamageReducePC;
                }
                break;
            case EINFO_DATA_FIELD.SPEED_INCREASE:
                updatedAmount = (model as SpellModel).MovSpeedIncPC;
                charString = "%";
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as SpellModel).MovSpeedIncPC;
                }
                break;
            case EINFO_DATA_FIELD.ATTACK_SPEED_INCREASE:
                updatedAmount = (model as SpellModel).AttackSpeedIncPC;
                charString = "%";
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as SpellModel).AttackSpeedIncPC;
                }
                break;
            case EINFO_DATA_FIELD.MANA_STORAGE:
                updatedAmount = (model as BuildingModel).MaxMana;
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as BuildingModel).MaxMana;
                }
                break;
            case EINFO_DATA_FIELD.GOLD_CAPACITY:
                // GOLD_CAPACITY and FOOD_CAPACITY read the same ResourceMax, and the two
                // production types both read ResourcePerHour; only labels and icons set them
                // apart.
                updatedAmount = (model as BuildingModel).ResourceMax;
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as BuildingModel).ResourceMax;
                }
                break;
            case EINFO_DATA_FIELD.GOLD_PRODUCTION:
                updatedAmount = (model as BuildingModel).ResourcePerHour;
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as BuildingModel).ResourcePerHour;
                }
                break;
            case EINFO_DATA_FIELD.GOLD_STORAGE:
                updatedAmount = (model as BuildingModel).MaxStoredGold;
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as BuildingModel).MaxStoredGold;
                }
                break;
            case EINFO_DATA_FIELD.FOOD_CAPACITY:
                updatedAmount = (model as BuildingModel).ResourceMax;
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as BuildingModel).ResourceMax;
                }
                break;
            case EINFO_DATA_FIELD.FOOD_PRODUCTION:
                updatedAmount = (model as BuildingModel).ResourcePerHour;
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as BuildingModel).ResourcePerHour;
                }
                break;
            case EINFO_DATA_FIELD.FOOD_STORAGE:
                updatedAmount = (model as BuildingModel).MaxStoredFood;
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as BuildingModel).MaxStoredFood;
                }
                break;
            case EINFO_DATA_FIELD.UNIT_PRODUCTION_LIMIT:
                updatedAmount = (model as BuildingModel).UnitProduction;
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as BuildingModel).UnitProduction;
                }
                break;
            case EINFO_DATA_FIELD.HOUSING_SPACE:
                updatedAmount = (model as BuildingModel).HousingSpace;
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as BuildingModel).HousingSpace;
                }
                break;
            case EINFO_DATA_FIELD.SPELL_SPACE:
                updatedAmount = (model as BuildingModel).NumSpells;
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as BuildingModel).NumSpells;
                }
                break;
            case EINFO_DATA_FIELD.DAMAGE_TYPE:
                // Area when DamageRadius is above zero, single otherwise; the chosen TID name is
                // localized and no change is shown.
                textToPut = (((model as BuildingModel).DamageRadius > 0) ? (TID.TID_WORD_DAMAGE_TYPE_AREA) : (TID.TID_WORD_DAMAGE_TYPE_SINGLE)).ToString().findByNameAndReplaceLbs();
                break;
            case EINFO_DATA_FIELD.MAX_HOUSING_EFFECTED:
                // Trap rows read TrapModel; this one shows the trap's HousingSpace, the next two
                // its trigger and damage radii.
                updatedAmount = (model as TrapModel).HousingSpace;
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as TrapModel).HousingSpace;
                }
                break;
            case EINFO_DATA_FIELD.TRIGGER_RADIUS:
                updatedAmount = (model as TrapModel).TriggerRadius;
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as TrapModel).TriggerRadius;
                }
                break;
            case EINFO_DATA_FIELD.EFFECT_RADIUS:
                updatedAmount = (model as TrapModel).DamageRadius;
                textToPut = updatedAmount.ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as TrapModel).DamageRadius;
                }
                break;
            case EINFO_DATA_FIELD.SPEED_REDUCTION:
                updatedAmount = (model as BuildingModel).IceSpeedInc;
                charString = "%";
                // Shown as an absolute value, while the change uses the signed values: a current
                // -20 and a next -30 show 20% with -10%.
                textToPut = Mathf.Abs(updatedAmount).ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as BuildingModel).IceSpeedInc;
                }
                break;
            case EINFO_DATA_FIELD.ATTACK_SPEED_REDUCTION:
                updatedAmount = (model as BuildingModel).IceAttackSpeedInc;
                charString = "%";
                textToPut = Mathf.Abs(updatedAmount).ToString();
                if (isUpgrading)
                {
                    upgradeAmount = (model.getNextLevel() as BuildingModel).IceAttackSpeedInc;
                }
                break;
            case EINFO_DATA_FIELD.EMPTY_SPACE:
                // Blank row; setData also hides the icon and clears the label for this type.
                textToPut = string.Empty;
                upgradeAmounString = string.Empty;
                break;

        }

        // Add the characters for extra field information.
        if (!string.IsNullOrEmpty(charString))
        {
            textToPut += charString; // % seconds.
        }

        // A next-level value of 0 counts as no upgrade data, so no change is shown even when the
        // current value is non-zero.
        if (upgradeAmount != 0)
        {
            float increase = upgradeAmount - updatedAmount;

            if (increase != 0)
            {
                // Only positive differences get a plus sign; negative ones keep the minus from
                // formatting. The #. format drops the fraction, so 150 then 180 shows +30.
                upgradeAmounString = ( (increase > 0) ? ("+"): (string.Empty)) + (increase).ToString("#.");

                if (!string.IsNullOrEmpty(upgradeAmounString))
                {
                    upgradeAmounString += charString;
                }
            }
        }

        // The change is passed only while upgrading; otherwise the upgrade text is cleared.
        this.setData(type, textToPut, isUpgrading ? upgradeAmounString : string.Empty);
    }

    private void setData(EINFO_DATA_FIELD type, string fieldAmount, string fieldUpgradeAmount)
    {
        // EMPTY_SPACE and unmapped types get an empty path; a missing sprite is logged for every
        // type but EMPTY_SPACE and is still assigned.
        string resourceImagePath = getNameImageFromEIndoDataField(type);
        Sprite fImageSprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(resourceImagePath);
        if (fImageSprite == null && type != EINFO_DATA_FIELD.EMPTY_SPACE) Debug.LogError("Image field Not Found: Type:" + type.ToString() + "  path:" + resourceImagePath);
        _fieldImage.sprite = fImageSprite;

        if (type != EINFO_DATA_FIELD.EMPTY_SPACE)
        {
            _fieldImage.enabled = true;
            // The key is built from the enum member's name, so HP looks up TID_WORD_HP; renaming a
            // member changes which text is found.
            _fieldText.text = ("TID_WORD_" + type.ToString()).findByNameAndReplaceLbs();
        }
        else
        {
            _fieldImage.enabled = false;
            _fieldText.text = string.Empty;
        }

        _fieldAmount.text = fieldAmount;

        // The change is hidden when empty or exactly the text 0.
        bool showIncrease = !string.IsNullOrEmpty(fieldUpgradeAmount) && fieldUpgradeAmount.CompareTo("0") != 0;
        if (showIncrease)
        {
            _fieldUpgradeAmount.text = fieldUpgradeAmount;
        }
        else
        {
            _fieldUpgradeAmount.text = string.Empty;
        }
    }

    /// <summary>
    /// Maps each field type to a GUI sprite name; several types share one, such as RADIUS,
    /// TRIGGER_RADIUS and EFFECT_RADIUS with gui_radius_icon. Static, so it needs no instance or
    /// init.
    /// </summary>
    public static string getNameImageFromEIndoDataField(EINFO_DATA_FIELD infoData)
    {
        switch (infoData)
        {
            case EINFO_DATA_FIELD.HP:
                return "gui_heart_icon";
            case EINFO_DATA_FIELD.DMG:
                return "gui_sword_icon";
            case EINFO_DATA_FIELD.DIE_DMG:
                return "gui_sword_icon";
            case EINFO_DATA_FIELD.TRAINING_COST:
                return "gui_food_icon";
            case EINFO_DATA_FIELD.SIZE:
                return "gui_small_unit_icon";
            case EINFO_DATA_FIELD.RANGE:
                return "gui_projectile_icon";
            case EINFO_DATA_FIELD.FAVORITE_TARGET:
                return "gui_target_icon";
            case EINFO_DATA_FIELD.TRAINING_TIME:
                return "gui_clock_icon";
            case EINFO_DATA_FIELD.MOVEMENT_SPEED:
                return "gui_unit_running_icon";
            case EINFO_DATA_FIELD.RADIUS:
                return "gui_radius_icon";
            case EINFO_DATA_FIELD.MANA_COST:
                return "gui_mana_bottle_icon";
            case EINFO_DATA_FIELD.HEAL_PER_SEC:
                return "gui_red_cross_icon";
            case EINFO_DATA_FIELD.BUFF_DURATION:
                return "gui_clock_icon";
            case EINFO_DATA_FIELD.DURATION:
                return "gui_clock_icon";
            case EINFO_DATA_FIELD.NUMBER_UNITS:
                return "gui_small_unit_icon";
            case EINFO_DATA_FIELD.DAMAGE_TAKEN_DECREASE:
                return "gui_sword_icon";
            case EINFO_DATA_FIELD.DAMAGE_INCREASE:
                return "gui_sword_icon";
            case EINFO_DATA_FIELD.ATTACK_SPEED_INCREASE:
                return "gui_sword_icon";
            case EINFO_DATA_FIELD.SPEED_INCREASE:
                return "gui_unit_running_icon";
            case EINFO_DATA_FIELD.MANA_STORAGE:
                return "gui_mana_bottle_stored_icon";
            case EINFO_DATA_FIELD.GOLD_CAPACITY:
                return "gui_gold_capacity_icon";
            case EINFO_DATA_FIELD.GOLD_PRODUCTION:
                return "gui_gold_production_icon";
            case EINFO_DATA_FIELD.GOLD_STORAGE:
                return "gui_gold_storage_icon";
            case EINFO_DATA_FIELD.FOOD_CAPACITY:
                return "gui_food_capacity_icon";
            case EINFO_DATA_FIELD.FOOD_PRODUCTION:
                return "gui_food_production_icon";
            case EINFO_DATA_FIELD.FOOD_STORAGE:
                return "gui_food_storage_icon";
            case EINFO_DATA_FIELD.STONE_STORAGE:
                return "gui_stone_capacity_icon";
            case EINFO_DATA_FIELD.UNIT_PRODUCTION_LIMIT:
                return "gui_small_unit_icon";
            case EINFO_DATA_FIELD.HOUSING_SPACE:
                return "gui_small_unit_icon";
            case EINFO_DATA_FIELD.SPELL_SPACE:
                return "gui_spell_book_icon";

            case EINFO_DATA_FIELD.DAMAGE_TYPE:
                return "gui_sword_icon";
            case EINFO_DATA_FIELD.MAX_HOUSING_EFFECTED:
                return "gui_small_unit_icon";
            case EINFO_DATA_FIELD.TRIGGER_RADIUS:
                return "gui_radius_icon";
            case EINFO_DATA_FIELD.EFFECT_RADIUS:
                return "gui_radius_icon";
            case EINFO_DATA_FIELD.ATTACK_SPEED_REDUCTION:
                return "gui_sword_icon";
            case EINFO_DATA_FIELD.SPEED_REDUCTION:
                return "gui_unit_running_icon";
            // Reached by EMPTY_SPACE and any other unmapped type; setData logs an error for each
            // of those but EMPTY_SPACE.
            default:
                return string.Empty;
        }
    }
}
