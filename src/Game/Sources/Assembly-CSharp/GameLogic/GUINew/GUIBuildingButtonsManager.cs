/*
 * Shows a row of action buttons over a selected map entity and carries out what they do. The
 * buttons are chosen from the entity controller's state (upgrading or creating, removing, or idle)
 * and, when idle, from the entity's TID. They then slide along a shallow arch onto a fading
 * background. A click first goes to GUIManager.showBuildingDialog, and only when that returns
 * false does clickInSpecialButton open a dialog or act on _currentEntity. Two gates can restrict
 * the UI: with _allButtons false, only TIDs in _buildingsAllowed get buttons, and with
 * _allowAllButtonsFuncionality false, only types in _buttonsAllowed respond to clicks. Awake must
 * run init first, because it fetches GUIManager, registers this manager and builds the button
 * dictionary.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using UnityEngine.UI;
using Cocos2D;
using System;
using UnityEngine.EventSystems;
using System.Linq;
using SimpleJSON;
public class GUIBuildingButtonsManager : MonoBehaviour
{
	/// <summary>
	/// Button types have explicit, non-contiguous numbers; loadButtons keys each child button by
	/// the type it reports.
	/// </summary>
	public enum TYPE_BUTTON
	{
		INFO = 0,
		UPGRADE = 1,
		REMOVE = 2,
		FINISH_NOW = 4,
		TROOPS = 6,
		CANCEL = 7,
		COLLECT_FOOD = 8,
		COLLECT_GOLD = 9,
		MAP = 12,
		SPELLS = 13,
		BARRACK_TROOPS = 16,
		ARMY_CAMP = 17,
		RESEARCH = 18,
		REMOVE_ITEM_BUILDING = 19
	}
	/// <summary>
	/// Within this many real seconds, a repeat showButtons for the same entity is ignored unless
	/// forced.
	/// </summary>
	public float _timeAccepted = 0.5f;
	/// <summary>
	/// Scales the button size used for the row's starting offset and its vertical start; the step
	/// between buttons uses the unscaled size.
	/// </summary>
	public float _modSize = 1f;
	public float _offsetYBase;
	public float _offsetYButton;
	public float _offsetYButton2Button;
	/// <summary>
	/// Arch factor: each button is lifted in proportion to its horizontal distance from the entity
	/// centre.
	/// </summary>
	public float _offsetYButtonCurve;
	/// <summary>
	/// Chosen on each show: _offsetYButton2Button when exactly two buttons are shown, otherwise
	/// _offsetYButton.
	/// </summary>
	float _offsetYButtonReal;
	/// <summary>
	/// Extra buttons for TIDs that reach the default branch of setGUIBuildingButtonsINFO; the first
	/// matching entry wins.
	/// </summary>
	public List<GUIBuildingButtonsINFO> _buttonsPerBuildings;
	/// <summary>
	/// These three base lists are copied in updateButtonData, never edited in place.
	/// </summary>
	public List<TYPE_BUTTON> _standarsButtons;
	public List<TYPE_BUTTON> _upgradeButtons;
	public List<TYPE_BUTTON> _removeButtons;
	public float _distanceBetweenButtons;
	public float _botOffset;

	protected GUIManager _GUIManager;
	/// <summary>
	/// Filled from the "Buttons" children; if two children report the same type, the later one
	/// replaces the earlier.
	/// </summary>
	private Dictionary<TYPE_BUTTON, GUIBuildingButton> _buttons;
	private BattleMapGameEntity _currentEntity;
	private List<TYPE_BUTTON> _currentButtons;
	GUIBuildingButtonsINFO currentInfo;
	bool _showingButtons;
	/// <summary>
	/// Size of the last child button, times this object's x scale; it stays zero when there are no
	/// children.
	/// </summary>
	Vector2 _originalButtonSize;
	Vector3[] _points;
	Image _backGroundButton;
	bool _allButtons;
	/// <summary>
	/// Consulted only while _allButtons is false.
	/// </summary>
	HashSet<TID> _buildingsAllowed;
	bool _allowAllButtonsFuncionality;
	/// <summary>
	/// Null until the first enableButtonFuncionality call; while functionality is restricted and
	/// this is null, no click does anything.
	/// </summary>
	HashSet<TYPE_BUTTON> _buttonsAllowed;
	/// <summary>
	/// Real time of the last showButtons call that passed the debounce.
	/// </summary>
	float _timeStamp;

	void Awake ()
	{
		init ();
	}

	private void init ()
	{
		_GUIManager = Singleton<GUIManager>.Instance;
		// Without a GUIManager, nothing else is set up, and later calls would hit null fields.
		if (_GUIManager == null) {
			return;
		}
		gameObject.SetActive (true);
		_GUIManager.setGUIBuildingButtons (this);
		_currentButtons = new List<TYPE_BUTTON> ();
		_backGroundButton = transform.Find ("BackGroundButton").GetComponent<Image> ();
		_backGroundButton.gameObject.SetActive (false);
		// By default, any building gets buttons and every button works.
		_allButtons = true;
		loadButtons ();
		_buildingsAllowed = new HashSet<TID> ();
		_allowAllButtonsFuncionality = true;
	}

	private void loadButtons ()
	{
		Transform t = transform.Find ("Buttons");
		_buttons = new Dictionary<TYPE_BUTTON, GUIBuildingButton> ();
		GUIBuildingButton child = null;
		foreach (Transform item in t) {
			child = item.GetComponent<GUIBuildingButton> ();
			_buttons [child.getTypeButton ()] = child;
			// Buttons are parked far below the view and kept inactive until showButtons places
			// them.
			item.localPosition = -Vector3.up * 1000;
			child.init ();
			item.gameObject.SetActive (false);
		}
		_backGroundButton.transform.position = -Vector3.up * 1000;
		// child is null only when "Buttons" has no children.
		if (child != null) {
			_originalButtonSize = child.GetComponent<RectTransform> ().sizeDelta * transform.localScale.x;
		}
	}

	public void showButtons (BattleMapGameEntity entity, bool force = false)
	{
		// Debounce: the same entity tapped again within _timeAccepted seconds is ignored.
		if (!force && _currentEntity == entity && Time.realtimeSinceStartup - _timeStamp < _timeAccepted) {
			return;
		}
		_timeStamp = Time.realtimeSinceStartup;
		// The entity becomes current even if the allow-list check below rejects it, so
		// enableButtonForBuilding can show its buttons later.
		_currentEntity = entity;
		if (_buildingsAllowed != null && !_allButtons && !_buildingsAllowed.Contains (entity.getCommonModel ().getTID ())) {
			return;
		}
		_showingButtons = true;
		updateButtonData ();
		Vector3 originalPos = entity.getCenter ();
		Vector3 vector = originalPos;
		Vector3 entityCenter = originalPos;
		float oldX = vector.x;
		Color goalColor = new Color (1f, 1f, 1f, 0f);
		_backGroundButton.GetComponent<Image> ().color = goalColor;
		_backGroundButton.gameObject.SetActive (true);
		Singleton<CCActionManager>.Instance.AddAction (new CCFadeIn (0.2f), _backGroundButton.GetComponent<Image> ());
		// Moves the background below the centre by half the entity's footprint width in tiles
		// times the tile height.
		vector -= Vector3.up * _currentEntity.getCommonModel ().getTotalSize ().x * 0.5f * Constants.BATTLE_MAP_TILE_SIZE_Y;
		_backGroundButton.transform.position = vector;
		originalPos = vector;
		Vector2 sizeButton = _originalButtonSize * _modSize;
		// Shifts the start left by (w/2 + d/(2(n-1)))·(n-1) = (n-1)·w/2 + d/2. For n=3, w=100 and
		// d=20, that is 110. A single button is skipped, since n-1 would be zero.
		if (_currentButtons.Count != 1) {
			originalPos -= Vector3.right * (sizeButton.x * 0.5f + _distanceBetweenButtons * 0.5f * 1f / (_currentButtons.Count - 1)) * (_currentButtons.Count - 1);
		}
		_backGroundButton.transform.position -= Vector3.up * _offsetYBase * 0.5f;
		if (_currentButtons.Count == 2) {
			_offsetYButtonReal = _offsetYButton2Button;
		} else {
			_offsetYButtonReal = _offsetYButton;
		}
		float initY = 0;
		// The row's top sits half a button height below the background anchor.
		initY = originalPos.y - sizeButton.y * 0.5f;
		originalPos.Set (originalPos.x, initY, originalPos.z);
		// The first slot is lifted by the arch factor times its horizontal distance from the
		// centre plus half of _offsetYButtonReal.
		originalPos += Vector3.up * _offsetYButtonCurve * (Mathf.Abs (oldX - originalPos.x) + _offsetYButtonReal * 0.5f);
		Vector3 posMove;
		GUIBuildingButton actual;
		
		for (int i = 0; i < _currentButtons.Count; i++) {
			actual = _buttons [_currentButtons [i]];
			
			actual.updateData (_currentEntity);
			// Each button starts one unit below the entity centre, then moves to its slot over 0.1
			// s while its CanvasGroup fades in.
			posMove = entityCenter - Vector3.up * 1f;
			actual.transform.position = posMove;
			posMove.Set (posMove.x - originalPos.x, posMove.y - originalPos.y, 0);
			actual.gameObject.SetActive (true);
			Singleton<CCActionManager>.Instance.AddAction (new CCMoveTo (0.1f, new Vector2 (originalPos.x, originalPos.y)), actual.transform);
			Singleton<CCActionManager>.Instance.AddAction (new CCActionFadeInCanvasGroup (0.1f, 0f, 1f), actual.GetComponent<CanvasGroup>());
			// Step right: w + d/(n-1). With n=3, w=100 and d=20, slots fall at −110, 0 and +110,
			// symmetric when _modSize is 1. This value is only used by the next button.
			originalPos += Vector3.right * (_originalButtonSize.x + _distanceBetweenButtons / (_currentButtons.Count - 1));
			var newY = initY + _offsetYButtonCurve * (Mathf.Abs (oldX - originalPos.x) + _offsetYButtonReal * 0.5f);
			originalPos.Set (originalPos.x, newY, originalPos.z);
		}
	}

	public void hideButtons (bool realHide = true)
	{
		// With realHide false, everything is hidden but isShowingButtons still reports true.
		_showingButtons = !realHide;
		foreach (KeyValuePair<TYPE_BUTTON, GUIBuildingButton> item in _buttons) {
			item.Value.hideButton ();
			item.Value.transform.localPosition = -Vector3.up * 1000;
			item.Value.gameObject.SetActive (false);
		}
		_backGroundButton.transform.position = -Vector3.up * 1000;
		_backGroundButton.gameObject.SetActive (false);
		if (realHide) {
		}
	}

	public void refreshButtons (bool force = false)
	{
		hideButtons (true);
		// Expects _currentEntity to be set by an earlier showButtons; force skips the debounce.
		showButtons (_currentEntity, force);
	}

    public void updateButtonData ()
    {
        _currentButtons.Clear ();
        if (_currentEntity.getController ().isUpgrading () || _currentEntity.getController ().isCreating ()) {
            // Replaced with a copy, so the serialized lists stay unchanged between shows.
            _currentButtons = new List<TYPE_BUTTON> (_upgradeButtons);
            if (_currentEntity.getCommonModel ().getTID () == TID.TID_BUILDING_ARMY_CAMP) {
                // An army camp under construction or upgrade has its first slot replaced by
                // ARMY_CAMP, which needs _upgradeButtons to be non-empty.
                _currentButtons [0] = TYPE_BUTTON.ARMY_CAMP;
            }
        } else if (_currentEntity.getController ().isRemoving ()) {
            _currentButtons = new List<TYPE_BUTTON> (_removeButtons);
        } else {
            _currentButtons = new List<global::GUIBuildingButtonsManager.TYPE_BUTTON> (_standarsButtons);
            // Only idle entities get per-TID filtering.
            setGUIBuildingButtonsINFO (_currentEntity, _currentButtons);
        }
    }

	public void clickButton (GUIBuildingButton button)
	{
		// With functionality restricted, a button type outside _buttonsAllowed is silently
		// ignored.
		if (_allowAllButtonsFuncionality) {
			if (!_GUIManager.showBuildingDialog (button)) {
				clickInSpecialButton (button.getTypeButton ());
			}
		} else {
			if (_buttonsAllowed != null && _buttonsAllowed.Contains (button.getTypeButton ())) {
				if (!_GUIManager.showBuildingDialog (button)) {
					clickInSpecialButton (button.getTypeButton ());
				}
			}
		}
	}

    private void setGUIBuildingButtonsINFO (BattleMapGameEntity entity, List<TYPE_BUTTON> currents)
    {
        // At the last level, UPGRADE is dropped from the standard list.
        if (entity.getCommonModel ().getLevel () == entity.getCommonModel ().getLastLevel ().getLevel ()) {
            currents.Remove (TYPE_BUTTON.UPGRADE);
        }
        TID tidBuilding = entity.getCommonModel().getTID();

        // All item-created buildings share one case below.
        if (ItemModel.isBuildingFromItem(tidBuilding))
        {
            tidBuilding = TID.TID_BUILDING_FROM_ITEM;
        }

		switch (tidBuilding) {
		case TID.TID_BUILDING_ARMY_CAMP:
			currents.Clear ();
			currents.Add (TYPE_BUTTON.ARMY_CAMP);
			if (entity.getCommonModel ().getLevel () != entity.getCommonModel ().getLastLevel ().getLevel ()) {
				currents.Add (TYPE_BUTTON.UPGRADE);
			}
			break;
		// The hero altar keeps the standard buttons unchanged.
		case TID.TID_BUILDING_HERO_ALTAR:
			break;
        case TID.TID_BUILDING_FLAG_CAMP: {
                currents.Clear ();
                currents.Add (TYPE_BUTTON.INFO);
                break;
            }
		// Environment objects offer only REMOVE.
		case TID.TID_ENV_FOREST_1:
		case TID.TID_ENV_FOREST_2:
		case TID.TID_ENV_FOREST_3:
		case TID.TID_ENV_TREE_BIG:
		case TID.TID_ENV_TREE_SMALL_1:
		case TID.TID_ENV_TREE_SMALL_2:
		case TID.TID_ENV_STONE_BIG_1:
		case TID.TID_ENV_STONE_BIG_2:
		case TID.TID_ENV_STONE_SMALL_1:
		case TID.TID_ENV_GOLD_ROCK:
		case TID.TID_ENV_FOOD_ROCK:
		case TID.TID_ENV_GOLDFOOD_ROCK:
			currents.Clear ();
			currents.Add (TYPE_BUTTON.REMOVE);
			break;
        case TID.TID_BUILDING_FROM_ITEM:
            currents.Clear();
            currents.Add(TYPE_BUTTON.INFO);
            currents.Add(TYPE_BUTTON.REMOVE_ITEM_BUILDING);
            break;
		default:
			// Matches on the entity's real TID and appends the extra buttons after the standard
			// ones.
			for (int i = 0; i < _buttonsPerBuildings.Count; i++) {
				if (_buttonsPerBuildings [i].typeBuilding == entity.getCommonModel ().getTID ()) {
					currents.AddRange (_buttonsPerBuildings [i].buttons);
					return;
				}
			}
			break;
		}
	}

    private void setGUIBuildingButtonForHeroAltar (BattleMapGameEntity entity, List<TYPE_BUTTON> currents)
    {
    }

	public bool isShowingButtons ()
	{
		return _showingButtons;
	}

	private void clickInSpecialButton (TYPE_BUTTON button)
	{
		switch (button) {
		case TYPE_BUTTON.INFO:
			_GUIManager.openDialog (GUIManager.Dialogs.InfoDataDialog, _currentEntity.getCommonModel ());
			break;
		case TYPE_BUTTON.UPGRADE:
			_GUIManager.openDialog (GUIManager.Dialogs.UpgradeDataDialog, _currentEntity.getCommonModel ());
			break;
		case TYPE_BUTTON.ARMY_CAMP:
			_GUIManager.openDialog (GUIManager.Dialogs.ArmyCampDataDialog, _currentEntity.getCommonModel ());
			break;
		case TYPE_BUTTON.FINISH_NOW:
			finishNowButton (_currentEntity);
			break;
		case TYPE_BUTTON.CANCEL:
			cancelButton (_currentEntity);
			break;
		case TYPE_BUTTON.COLLECT_FOOD:
		case TYPE_BUTTON.COLLECT_GOLD:
			// Assumes the entity is a BuildingResource; the cast throws otherwise.
			collectButton ((BuildingResource)_currentEntity);
			break;
		case TYPE_BUTTON.REMOVE:
			remove (_currentEntity);
			break;
        case TYPE_BUTTON.REMOVE_ITEM_BUILDING:
            removeItemBuilding(_currentEntity);
                break;    
		default:
			break;
		}
	}

    private void removeItemBuilding (BattleMapGameEntity entity)
    {
        var building = entity as Building;

        // Only item-created buildings get the confirmation. The accept callback later acts on
        // _currentEntity at that moment, not on this argument.
        if (building != null && building.isFromItem())
        {
            GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo ();
            info.oneButton = false;
            info.headerText = TID.TID_TEXT_REMOVE_BUILDING_CONFIRMATION_HEADER;
            info.mainText = TID.TID_TEXT_REMOVE_BUILDING_CONFIRMATION_CONTENT;
            info.mainTextParameters.Add(new KeyValuePair<string, string>("<current>", entity.name));
            info.acceptMethod = removeItemBuildingAccepted;
            Singleton<BothGUIManager>.Instance.showConfirmationDialog(info);
        }
    }

    private void removeItemBuildingAccepted()
    {
        var building = _currentEntity as Building;
        if (building != null)
        {
            building.getController().destroy();
        }
    }
	
    private void remove (BattleMapGameEntity entity)
    {
        var removeEntity = Singleton<BuildingManager>.Instance.checkRemoveEntity(entity);
        if (removeEntity) {
            // A forced refresh bypasses the debounce, so the buttons reflect the new removing
            // state at once.
            refreshButtons(true);
        }
    }

	private void finishNowButton (BattleMapGameEntity entity)
	{
		BattleMapEntityController controller = entity.getController ();
		TID desription = TID.TID_NONE;
		if (controller.isUpgrading () || controller.isCreating () || controller.isPreCreating ()) {
			desription = TID.TID_FINISH_NOW_UPGRADE;
		} 
		// Checked after the upgrade states, so a removing controller gets the remove text.
		if (controller.isRemoving ()) {
			desription = TID.TID_FINISH_NOW_REMOVE;
		}
		GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo ();
		info.headerText = TID.TID_FINISH_NOW_HEADER;
		info.mainText = desription;
		string building = TextModel.findByNameAndReplaceLbs (entity.getCommonModel ().getNameTID ());
		// Shows the level being reached, one above the current level.
		var levelKVP = new KeyValuePair<string, string> ("<level>", (entity.getCommonModel ().getLevel () + 1).ToString ());
		building += " " + TextModel.findByNameAndReplaceLbs (TID.TID_UNIT_LEVEL_GUI, levelKVP);
		info.mainTextParameters.Add (new KeyValuePair<string, string> ("<current>", building));
		info.mainTextParameters.Add (new KeyValuePair<string, string> ("<numberToUpdate>", controller.getCostToFinishNow ().ToString ()));
		// The cost is queried live, so the dialog text and button amount update while it stays
		// open.
		info.methodUpdateText = controller.getCostToFinishNow;
		info.buttonAmountMethod = controller.getCostToFinishNow;
		info.updateText = true;
		info.acceptMethod = finishNowBuildingAccepted;
		_GUIManager.showConfirmationDialog (info);
	}

	private void finishNowBuildingAccepted ()
	{
		if (_currentEntity.getController ().isUpgrading ()) {
			// Called before finishing an upgrade, so the next button opening is skipped.
			_GUIManager.avoidNextOpenButton ();
		}
		// finishNow runs only if the gems were spent.
		if (_GUIManager.spendGems (_currentEntity.getController ().getCostToFinishNow ())) {
			_currentEntity.getController ().finishNow ();
		}
	}

	private void finishNowProductionAccepted ()
	{
	}

	private void cancelButton (BattleMapGameEntity entity)
	{
		TID title = TID.TID_NONE;
		TID desription = TID.TID_NONE;
		if (entity.getController ().isRemoving ()) {
			title = TID.TID_STOP_REMOVING_HEADER;
			desription = TID.TID_STOP_REMOVING;
		} 
		// Checked after removing, so here upgrade or creation takes precedence, the reverse of
		// finishNowButton.
		if (entity.getController ().isUpgrading () || entity.getController ().isCreating ()) {
			title = TID.TID_STOP_UPGRADING_HEADER;
			desription = TID.TID_STOP_UPGRADING;
		}
		GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo ();
		info.oneButton = false;
		info.headerText = title;
		info.mainText = desription;
		info.mainTextParameters.Add (new KeyValuePair<string, string> ("<current>", entity.name));
		info.acceptMethod = cancelButtonAccepted;
		Singleton<BothGUIManager>.Instance.showConfirmationDialog (info);
	}

	private void cancelButtonAccepted ()
	{
		// Controller state is read again when the user accepts, not when the dialog opened.
		if (_currentEntity.getController ().isUpgrading () || _currentEntity.getController ().isCreating ()) {
			_currentEntity.getController ().cancelUpgrade ();
		} else if (_currentEntity.getController ().isRemoving ()) {
			_currentEntity.getController ().cancelRemove ();
		}
	}

	private void collectButton (BuildingResource building)
	{
		building.collectResource ();
	}

	public void showButtonsForAllBuildings (bool showAllButton)
	{
		// Takes effect on the next showButtons.
		_allButtons = showAllButton;
	}

	public void enableButtonForBuilding (TID tidBuilding)
	{
		if (_buildingsAllowed == null) {
			_buildingsAllowed = new HashSet<TID> ();
		}
		if (!_buildingsAllowed.Contains (tidBuilding)) {
			_buildingsAllowed.Add (tidBuilding);
		}
		// If the last requested entity was blocked by the allow-list, its buttons appear now,
		// though the debounce can still skip this within _timeAccepted.
		if (_currentEntity!=null && !_showingButtons && _currentEntity.getCommonModel ().getTID () == tidBuilding) {
			showButtons (_currentEntity);
		}
	}

	public void enableAllButtonFuncionality (bool enable)
	{
		// Disabling hides the buttons; enabling does not show them again.
		if (!enable) {
			hideButtons ();
		}
		_allowAllButtonsFuncionality = enable;
	}

	public void enableButtonFuncionality (TYPE_BUTTON typeButton)
	{		
		if (_buttonsAllowed == null) {
			_buttonsAllowed = new HashSet<TYPE_BUTTON> ();
		}
		if (!_buttonsAllowed.Contains (typeButton)) {
			_buttonsAllowed.Add (typeButton);
		}
		// Shows the current entity's buttons again (without force) so the newly allowed type
		// applies.
		if (_currentEntity!=null) {
			showButtons (_currentEntity);
		}
	}
}
