using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps each building button type to one of the dialogs under this object, and shows the dialog for
/// the pressed button.
/// </summary>
public class GUIBuildingDialogManager : MonoBehaviour {

	public List<GUIBuildingDialogINFO> _dialogPerButton;

	private Dictionary<GUIBuildingButtonsManager.TYPE_BUTTON, GUIBuildingDialog.DIALOG_TYPE> _dialogPerButtonHash;

    protected GUIManager _GUIManager;

    //All the dialogs
    private Dictionary<GUIBuildingButtonsManager.TYPE_BUTTON, GUIBuildingDialog> _dialogs;

    private GUIBuildingButton _currentButton;
    private GUIBuildingDialog _currentDialog;

	private void Awake() {
		//Load all the dialogs

		loadDialogs();
		
		_GUIManager = Singleton<GUIManager>.Instance;
		
		_GUIManager.setGUIDialogManager(this);
		
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Every direct child must have a GUIBuildingDialog, or the lookup below fails on null.
	/// Dictionary.Add throws if two children report the same dialog type, or if a button type is
	/// listed twice.
	/// </summary>
	private void loadDialogs()
	{
		//Load all the building dialogs
		Dictionary<GUIBuildingDialog.DIALOG_TYPE, GUIBuildingDialog> loadedDialogs = new Dictionary<GUIBuildingDialog.DIALOG_TYPE, GUIBuildingDialog> ();
		_dialogs = new Dictionary<GUIBuildingButtonsManager.TYPE_BUTTON, GUIBuildingDialog> ();
		
		//Going through the building dialogs contained in the hierarchy
		foreach (Transform childTransform in transform) {
			GUIBuildingDialog dialog = childTransform.GetComponent<GUIBuildingDialog>();
			loadedDialogs.Add(dialog.getDialogType(), dialog);
		}
		
		//Relationship between buttons and a dialog type
		foreach(GUIBuildingDialogINFO dialogPerButton in _dialogPerButton) {
			// A button whose dialog type has no child dialog is left unmapped, so that button
			// opens nothing.
			if(loadedDialogs.ContainsKey(dialogPerButton.dialogType)) {
				_dialogs.Add(dialogPerButton.buttonType, loadedDialogs[dialogPerButton.dialogType]);
			}
		}
	}

	/// <summary>
	/// Returns false and shows nothing if the button type has no dialog. The pressed button is
	/// stored in both cases.
	/// </summary>
	public bool showDialog(GUIBuildingButton button, BattleMapGameEntity entity) {
		
		//Storing the current button pressed
		_currentButton = button;
		
		//Updating dialog with entity info
		if (updateDialogData(entity)) {
			//Showing the dialog
			_currentDialog.show(true);
			
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Acts on the dialog chosen by the last successful updateDialogData call.
	/// </summary>
	public void hideDialog() {
		_currentDialog.hide();
	}

	/// <summary>
	/// Reads the button stored by showDialog, so that must be called first. If the lookup misses,
	/// _currentDialog keeps its previous value.
	/// </summary>
	public bool updateDialogData(BattleMapGameEntity entity) {
		
		if (_dialogs.ContainsKey(_currentButton.getTypeButton())) {
			//Obtaining the dialog based on the button type
			_currentDialog = _dialogs[_currentButton.getTypeButton()];
			
			_currentDialog.updateData(entity);
			
			return true;
		}
		
		return false;
	}
	
	public List<GUIBuildingDialog> getAllDialogs() {
		List<GUIBuildingDialog> dialogs = new List<GUIBuildingDialog>();
		
		foreach (KeyValuePair<GUIBuildingButtonsManager.TYPE_BUTTON, GUIBuildingDialog> dialogsPerButton in _dialogs) {
			dialogs.Add(dialogsPerButton.Value);
		}
		
		return dialogs;
	}
}
