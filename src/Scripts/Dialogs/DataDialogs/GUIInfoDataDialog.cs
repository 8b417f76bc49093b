/*
 * Builds an info dialog for a single model: a header with its name and level, a scaled image, a
 * list of stat rows, and a description. Awake caches child components through fixed hierarchy
 * paths, and updateData later fills all four areas from _commonModel. The stat rows are cloned
 * from _fieldPrefab; which rows appear is decided by the model's TID, first by category and then
 * by the specific TID. The rows stay under _listFields until hide schedules their destruction, so
 * each fill should be paired with a hide before the next one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIInfoDataDialog : GUIDialog {

  /// <summary>
  /// Template cloned once per stat row in updateRightTop; each clone is parented under _listFields
  /// and lives until hide destroys it.
  /// </summary>
  public GUIInfoDataField _fieldPrefab;

  /// <summary>
  /// Model the dialog displays; updateData does nothing while this is null, so it must be set,
  /// directly or through setCommonModel, before updating.
  /// </summary>
  public ICommonModel _commonModel;

  protected TextMeshProUGUI _description;

  protected Image _image;
  protected RectTransform _imageRectTransform;
  /// <summary>
  /// Upper bound for the image after it has been tripled in setImageSize; when either axis goes
  /// over, the whole size is replaced by this value.
  /// </summary>
  protected Vector2 _mainImageSize = new Vector2(500, 450);

  protected int _barIndex;

  /// <summary>
  /// When true, the storage or collector image is drawn for the next level (level + 1), and the
  /// flag is also passed to every stat row.
  /// </summary>
  protected bool _isUpgrade;

  protected UIList _listFields;

  /// <summary>
  /// Although public, this is overwritten in Awake by the BackButton child found under the header,
  /// so an inspector assignment does not survive.
  /// </summary>
  public GameObject _enableBackButton;

  #region Storage and Collector

  /// <summary>
  /// Only one of these two images is active at a time, and both are hidden for models that are not
  /// eligible resource buildings; see checkIfStorageImage.
  /// </summary>
  [Header("Storage and Collector")]
  public GUIInfoStorageImage _storageImage;
  public GUIInfoStorageImage _collectorImage;

  #endregion

  /// <summary>
  /// base.Awake runs first, then the children are found by path. If a path is missing,
  /// transform.Find returns null and the GetComponent call throws, so these paths must match the
  /// prefab hierarchy.
  /// </summary>
  protected override void Awake() {
    base.Awake();

    _description = transform.Find("Dialog/Content/Bot/Description").GetComponent<TextMeshProUGUI>();
    _image = transform.Find("Dialog/Content/LeftTop/Image").GetComponent<Image>();
    // Same child as _image; its RectTransform is cached separately so setImageSize can change
    // sizeDelta.
    _imageRectTransform = transform.Find("Dialog/Content/LeftTop/Image").GetComponent<RectTransform>();
    _listFields = transform.Find("Dialog/Content/RightTop/List").GetComponent<UIList>();
    _enableBackButton = transform.Find("Dialog/Header/BackButton").gameObject;
  }

  #region Update 

  /// <summary>
  /// Refreshes header, image, stat rows and description in that order. Calling this again without
  /// hide in between adds a second set of rows, because updateRightTop only appends.
  /// </summary>
  public override void updateData() {
    if (_commonModel == null) return;

    updateHeaderText();
    updateLeftTop();
    updateRightTop();
    updateBot();
  }

  public virtual void updateHeaderText() {
    // Joins the localized name with " (<level word> N)". For example, if the name resolves to
    // "Farm" and the level word to "Level" at level 3, the header reads "Farm (Level 3)".
    string text = TextModel.findByNameAndReplaceLbs(_commonModel.getNameTID());
    string levelText = " (" + TextModel.findByNameAndReplaceLbs(TID.TID_WORD_LEVEL) + " " + _commonModel.getLevel() + ")";
    // The header text component is looked up on every call rather than cached in Awake.
    transform.Find("Dialog/Header/Text/Text").GetComponent<TextMeshProUGUI>().text = text + levelText;
  }

  /// <summary>
  /// Assigns the big sprite, then resizes the image, then updates the storage/collector overlay.
  /// Sizing must follow the sprite assignment because SetNativeSize reads the current sprite.
  /// </summary>
  public virtual void updateLeftTop() {
    Sprite uiSprite = _commonModel.getUIBigSprite();
    _image.sprite = uiSprite;
    setImageSize();
    checkIfStorageImage();
  }

  protected void setImageSize() {
    // SetNativeSize sets sizeDelta to the sprite's pixel size, which is then tripled and clamped.
    // A 100x80 sprite becomes 300x240 and is kept. A 200x120 sprite becomes 600x360; since 600 >
    // 500, it is replaced by 500x450 and the original aspect ratio is lost.
    _image.SetNativeSize();

    _imageRectTransform.sizeDelta *= 3;
    if (_imageRectTransform.sizeDelta.x > _mainImageSize.x || _imageRectTransform.sizeDelta.y > _mainImageSize.y) _imageRectTransform.sizeDelta = _mainImageSize;
  }

  protected void checkIfStorageImage() {
    // Applies only to resource TIDs whose produced resource is neither MANA nor POBLATION; every
    // other model hides both images in the else branch.
    if (_commonModel.getTID().isAnyResource() && _commonModel.getResourceProduced() != EResource.MANA && _commonModel.getResourceProduced() != EResource.POBLATION) {
      // A positive hourly rate selects the collector image. A rate of zero or below selects the
      // storage image.
      bool isCollector = _commonModel.getResourcePerHour() > 0;
      EResource resource = _commonModel.getResourceProduced();
      if (isCollector) {
        _collectorImage.gameObject.SetActive(true);
        // The level passed in is the current level, plus one when showing an upgrade. The unused
        // image is deactivated so it cannot stay visible from a previous model.
        _collectorImage.updateImage(_commonModel.getTID(), resource, isCollector, _commonModel.getLevel() + (_isUpgrade ? 1 : 0));
        _storageImage.gameObject.SetActive(false);
      }
      else {
        _storageImage.gameObject.SetActive(true);
        _storageImage.updateImage(_commonModel.getTID(), resource, isCollector, _commonModel.getLevel() + (_isUpgrade ? 1 : 0));
        _collectorImage.gameObject.SetActive(false);
      }
    }
    else {
      _storageImage.gameObject.SetActive(false);
      _collectorImage.gameObject.SetActive(false);
    }
  }

  public override void show(bool addToPopUpOpen = true) {
    // The back button is shown only when some pop-up is already open. This check runs before
    // base.show, so nothing base.show does to the pop-up state affects it.
    _enableBackButton.SetActive(_GUIManager.isSomePopUpOpen());
    base.show(addToPopUpOpen);
  }

  public virtual void updateRightTop() {
    // Returns an empty list for TIDs outside the four handled categories, in which case no rows
    // are created and the list is just repositioned.
    List<EINFO_DATA_FIELD> allInformationFields = getAllProperties(_commonModel);
    for (int i = 0; i < allInformationFields.Count; i++) {
      // A fresh row is instantiated for each entry, including EMPTY_SPACE entries, which become
      // rows like any other. List order is the order in which rows are created and parented.
      GUIInfoDataField field = Instantiate(_fieldPrefab);
      // init is called before updateData, so each row is prepared before it receives the field
      // kind, the model and the upgrade flag.
      field.init();
      field.updateData(allInformationFields[i], _commonModel, _isUpgrade);
      // SetParent keeps the world transform by default, which can change the local scale, so
      // localScale is reset to one afterwards.
      field.transform.SetParent(_listFields.transform);
      field.transform.localScale = Vector3.one;
    }

    // Called once after all rows are attached, so the layout covers the full set.
    _listFields.Reposition(true);
  }

  public virtual void updateBot() {
    // A null or empty description hides the description's parent object entirely instead of
    // showing an empty box.
    string description = _commonModel.getDescription();
    if (!string.IsNullOrEmpty(description)) {
      _description.transform.parent.gameObject.SetActive(true);
      _description.text = description;
    }
    else {
      _description.transform.parent.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Only stores the model and does not refresh anything; updateData has to be called afterwards
  /// for the change to appear.
  /// </summary>
  public void setCommonModel(ICommonModel model) {
    _commonModel = model;
  }

  #endregion

  #region Show and Hide

  /// <summary>
  /// After the base hide, every stat row is scheduled for destruction after _timeToHide seconds.
  /// Rows therefore stay in the list until that delay passes, and the next updateRightTop starts
  /// from an empty list only once they are gone.
  /// </summary>
  public override void hide() {
    base.hide();
    foreach (Transform child in _listFields.transform) {
      Destroy(child.gameObject, _timeToHide);
    }
  }

  /// <summary>
  /// Disabling the object, for example by deactivating it or unloading the scene, asks the manager
  /// to hide the dialog. The null check skips this when no manager is assigned.
  /// </summary>
  private void OnDisable() {
    if (_GUIManager != null) {
      _GUIManager.hideDialog();
    }
  }

  #endregion

  #region Data fields

  /// <summary>
  /// The category checks run in order building, unit, spell, trap, and the first match wins. A TID
  /// in none of these categories yields an empty list.
  /// </summary>
  private List<EINFO_DATA_FIELD> getAllProperties(ICommonModel commonModel) {
    List<EINFO_DATA_FIELD> fields = new List<EINFO_DATA_FIELD>();
    if (commonModel.getTID().isBuildingTid()) {
      fields = getBuildingProperties(commonModel);
    }
    else if (commonModel.getTID().isUnitTid()) {
      fields = getUnitProperties(commonModel);
    }
    else if (commonModel.getTID().isSpellTid()) {
      fields = getSpellProperties(commonModel);
    }
    else if (commonModel.getTID().isTrapTid()) {
      fields = getTrapProperties(commonModel);
    }

    return fields;
  }

  /// <summary>
  /// Every building starts with HP, and then fields specific to its TID are added. Buildings not
  /// listed, plus the research lab and the wall, show HP only.
  /// </summary>
  private List<EINFO_DATA_FIELD> getBuildingProperties(ICommonModel commonModel) {
    List<EINFO_DATA_FIELD> data = new List<EINFO_DATA_FIELD>();
    data.Add(EINFO_DATA_FIELD.HP);

    switch (commonModel.getTID()) {
      case TID.TID_BUILDING_TOWN_HALL:
        // The town hall shows its mana storage, the same as the dedicated mana storage building
        // below.
        data.Add(EINFO_DATA_FIELD.MANA_STORAGE);
        break;

      case TID.TID_BUILDING_GOLD_MINE:
      case TID.TID_BUILDING_ANCIENT_GOLD_MINE:
        data.Add(EINFO_DATA_FIELD.GOLD_CAPACITY);
        data.Add(EINFO_DATA_FIELD.GOLD_PRODUCTION);
        break;

      case TID.TID_BUILDING_FOOD_COLLECTOR:
      case TID.TID_BUILDING_ANCIENT_FOOD_COLLECTOR:
        data.Add(EINFO_DATA_FIELD.FOOD_CAPACITY);
        data.Add(EINFO_DATA_FIELD.FOOD_PRODUCTION);
        break;

      case TID.TID_BUILDING_GOLD_STORAGE:
        data.Add(EINFO_DATA_FIELD.GOLD_STORAGE);
        break;

      case TID.TID_BUILDING_FOOD_STORAGE:
        data.Add(EINFO_DATA_FIELD.FOOD_STORAGE);
        break;

      case TID.TID_BUILDING_STONE_STORAGE:
        data.Add(EINFO_DATA_FIELD.STONE_STORAGE);
        break;

      case TID.TID_BUILDING_BARRACK:
        data.Add(EINFO_DATA_FIELD.UNIT_PRODUCTION_LIMIT);
        break;

      case TID.TID_BUILDING_ARMY_CAMP:
        // The army camp is the only building that drops HP; its list ends up holding only
        // HOUSING_SPACE.
        data.Remove(EINFO_DATA_FIELD.HP);
        data.Add(EINFO_DATA_FIELD.HOUSING_SPACE);
        break;

      case TID.TID_BUILDING_SPELL_HOUSE:
        data.Add(EINFO_DATA_FIELD.SPELL_SPACE);
        break;

      case TID.TID_BUILDING_MANA_STORAGE:
        data.Add(EINFO_DATA_FIELD.MANA_STORAGE);
        break;

      case TID.TID_BUILDING_RESEARCH_LAB:
        break;

      // The defense and support army buildings share the same three entries: housing, spacer and
      // range.
      case TID.TID_BUILDING_DEFENSE_ARMY:
        data.Add(EINFO_DATA_FIELD.HOUSING_SPACE);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        break;

      // Archer, dart, wave, ballista, poison and healing totem towers all use the same four
      // entries; the ice tower adds two reduction rows after them.
      case TID.TID_BUILDING_ARCHER_TOWER:
      case TID.TID_BUILDING_ANCIENT_DART_TOWER:
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.DAMAGE_TYPE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        break;

      case TID.TID_BUILDING_WAVE_TOWER:
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.DAMAGE_TYPE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        break;

      case TID.TID_BUILDING_ANCIENT_ICE_TOWER:
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.DAMAGE_TYPE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        data.Add(EINFO_DATA_FIELD.SPEED_REDUCTION);
        data.Add(EINFO_DATA_FIELD.ATTACK_SPEED_REDUCTION);
        break;
      case TID.TID_BUILDING_SUPPORT_ARMY:
        data.Add(EINFO_DATA_FIELD.HOUSING_SPACE);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        break;

      case TID.TID_BUILDING_WALL:
        break;

      case TID.TID_BUILDING_BALLISTA_TOWER:
      case TID.TID_BUILDING_POISON_TOWER:
      case TID.TID_BUILDING_HEALING_TOTEM:
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.DAMAGE_TYPE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        break;

      // The anti-magic tower shows a spacer and range but no damage rows.
      case TID.TID_BUILDING_ANTI_MAGIC_TOWER:
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        break;
    }
    return data;
  }

  /// <summary>
  /// Unit stats depend on the exact TID. Units not listed get an empty list and therefore no rows.
  /// </summary>
  private List<EINFO_DATA_FIELD> getUnitProperties(ICommonModel commonModel) {
    List<EINFO_DATA_FIELD> data = new List<EINFO_DATA_FIELD>();

    switch (commonModel.getTID()) {
      // Footman, archer, tank, demolisher and ogre are the only units that show TRAINING_COST and
      // TRAINING_TIME, giving nine rows instead of seven.
      case TID.TID_FOOTMAN:
        data.Add(EINFO_DATA_FIELD.HP);
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.TRAINING_COST);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.SIZE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        data.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
        data.Add(EINFO_DATA_FIELD.TRAINING_TIME);
        data.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
        break;

      case TID.TID_ARCHER:
        data.Add(EINFO_DATA_FIELD.HP);
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.TRAINING_COST);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.SIZE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        data.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
        data.Add(EINFO_DATA_FIELD.TRAINING_TIME);
        data.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
        break;

      case TID.TID_TANK:
        data.Add(EINFO_DATA_FIELD.HP);
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.TRAINING_COST);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.SIZE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        data.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
        data.Add(EINFO_DATA_FIELD.TRAINING_TIME);
        data.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
        break;

      case TID.TID_DEMOLISHER:
        data.Add(EINFO_DATA_FIELD.HP);
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.TRAINING_COST);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.SIZE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        data.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
        data.Add(EINFO_DATA_FIELD.TRAINING_TIME);
        data.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
        break;

      case TID.TID_OGRE:
        data.Add(EINFO_DATA_FIELD.HP);
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.TRAINING_COST);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.SIZE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        data.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
        data.Add(EINFO_DATA_FIELD.TRAINING_TIME);
        data.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
        break;

      // From the guardian onward, units omit both training rows and show HP, damage, spacer, size,
      // range, favorite target and movement speed.
      case TID.TID_GUARDIAN:
        data.Add(EINFO_DATA_FIELD.HP);
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.SIZE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        data.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
        data.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
        break;

      case TID.TID_BOMBER:
        data.Add(EINFO_DATA_FIELD.HP);
        // The bomber shows DIE_DMG in place of DMG; it is the only unit with this field.
        data.Add(EINFO_DATA_FIELD.DIE_DMG);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.SIZE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        data.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
        data.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
        break;

      case TID.TID_SPIDER:
        data.Add(EINFO_DATA_FIELD.HP);
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.SIZE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        data.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
        data.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
        break;

      case TID.TID_SAVAGE:
        data.Add(EINFO_DATA_FIELD.HP);
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.SIZE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        data.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
        data.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
        break;

      case TID.TID_EXPLODER:
        data.Add(EINFO_DATA_FIELD.HP);
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.SIZE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        data.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
        data.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
        break;

      case TID.TID_GNOLL:
        data.Add(EINFO_DATA_FIELD.HP);
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.SIZE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        data.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
        data.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
        break;

      case TID.TID_EXECUTIONER:
        data.Add(EINFO_DATA_FIELD.HP);
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.SIZE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        data.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
        data.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
        break;

      case TID.TID_WITCH_DOCTOR:
        data.Add(EINFO_DATA_FIELD.HP);
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.SIZE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        data.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
        data.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
        break;

      case TID.TID_ARCH_DRUID:
        data.Add(EINFO_DATA_FIELD.HP);
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.SIZE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        data.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
        data.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
        break;

      case TID.TID_BOUNTY_HUNTER:
        data.Add(EINFO_DATA_FIELD.HP);
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.SIZE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        data.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
        data.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
        break;

      case TID.TID_MAGIC_BREAKER:
        data.Add(EINFO_DATA_FIELD.HP);
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.SIZE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        data.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
        data.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
        break;

      case TID.TID_CRAZED_ALCHEMIST:
        data.Add(EINFO_DATA_FIELD.HP);
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.SIZE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        data.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
        data.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
        break;

      case TID.TID_DARK_PRIEST:
        data.Add(EINFO_DATA_FIELD.HP);
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.SIZE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        data.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
        data.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
        break;

      case TID.TID_ICE_MAGE:
        data.Add(EINFO_DATA_FIELD.HP);
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.SIZE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        data.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
        data.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
        break;

      case TID.TID_ASSASIN:
        data.Add(EINFO_DATA_FIELD.HP);
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.SIZE);
        data.Add(EINFO_DATA_FIELD.RANGE);
        data.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);
        data.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
        break;
    }
    return data;
  }

  /// <summary>
  /// Every listed spell ends with MANA_COST. Summon dogs and time freeze have no RADIUS row, and
  /// spells not listed get an empty list.
  /// </summary>
  private List<EINFO_DATA_FIELD> getSpellProperties(ICommonModel commonModel) {
    List<EINFO_DATA_FIELD> data = new List<EINFO_DATA_FIELD>();

    switch (commonModel.getTID()) {
      case TID.TID_SPELL_EARTH_QUAKE:
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.RADIUS);
        data.Add(EINFO_DATA_FIELD.MANA_COST);
        break;

      case TID.TID_SPELL_HEAL:
        data.Add(EINFO_DATA_FIELD.HEAL_PER_SEC);
        data.Add(EINFO_DATA_FIELD.DURATION);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.RADIUS);
        data.Add(EINFO_DATA_FIELD.MANA_COST);
        break;

      case TID.TID_SPELL_SUMMON_DOGS:
        data.Add(EINFO_DATA_FIELD.HP);
        data.Add(EINFO_DATA_FIELD.DMG);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.MANA_COST);
        break;

      // Empower has the longest spell list: three buff values and their duration, followed by a
      // spacer, radius and cost.
      case TID.TID_SPELL_EMPOWER:
        data.Add(EINFO_DATA_FIELD.DAMAGE_TAKEN_DECREASE);
        data.Add(EINFO_DATA_FIELD.ATTACK_SPEED_INCREASE);
        data.Add(EINFO_DATA_FIELD.SPEED_INCREASE);
        data.Add(EINFO_DATA_FIELD.BUFF_DURATION);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.RADIUS);
        data.Add(EINFO_DATA_FIELD.MANA_COST);
        break;

      case TID.TID_SPELL_ATTACK_BUILDING:
        data.Add(EINFO_DATA_FIELD.DURATION);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.RADIUS);
        data.Add(EINFO_DATA_FIELD.MANA_COST);
        break;

      case TID.TID_SPELL_SMOKE_BOMB:
        data.Add(EINFO_DATA_FIELD.DURATION);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.RADIUS);
        data.Add(EINFO_DATA_FIELD.MANA_COST);
        break;

      case TID.TID_SPELL_RESURRECTION:
        data.Add(EINFO_DATA_FIELD.NUMBER_UNITS);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.RADIUS);
        data.Add(EINFO_DATA_FIELD.MANA_COST);
        break;

      case TID.TID_SPELL_TIME_FREEZE:
        data.Add(EINFO_DATA_FIELD.DURATION);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.MANA_COST);
        break;
    }

    return data;
  }

  /// <summary>
  /// Both listed traps show the same five rows: affected housing, duration, a spacer, and the
  /// trigger and effect radii. Other trap TIDs get an empty list.
  /// </summary>
  private List<EINFO_DATA_FIELD> getTrapProperties(ICommonModel commonModel) {
    List<EINFO_DATA_FIELD> data = new List<EINFO_DATA_FIELD>();

    switch (commonModel.getTID()) {
      case TID.TID_TRAP_CHICKEN:
        data.Add(EINFO_DATA_FIELD.MAX_HOUSING_EFFECTED);
        data.Add(EINFO_DATA_FIELD.DURATION);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.TRIGGER_RADIUS);
        data.Add(EINFO_DATA_FIELD.EFFECT_RADIUS);
        break;

      case TID.TID_TRAP_BEAR:
        data.Add(EINFO_DATA_FIELD.MAX_HOUSING_EFFECTED);
        data.Add(EINFO_DATA_FIELD.DURATION);
        data.Add(EINFO_DATA_FIELD.EMPTY_SPACE);
        data.Add(EINFO_DATA_FIELD.TRIGGER_RADIUS);
        data.Add(EINFO_DATA_FIELD.EFFECT_RADIUS);
        break;
    }

    return data;
  }
  #endregion
}
