/*
 * Drives one unit row of the armory dialog. `init` looks up the child UI parts, loads the unit
 * icon from Resources and keeps the parent dialog and unit model; it must run before `updateData`.
 * `updateData` puts the row in one of three states: unlockable, locked behind an armory level, or
 * available. A click on an unlockable row fades the lock out and then forwards to the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using GarnoVik.Loading;

public class GUIArmoryDialogElemnt : MonoBehaviour {

    private GUIArmoryDialog				_barrackDialog;

	private	UnitModel					_info;
    private Image _graphic;
    private Image _lock;
    private TMPro.TextMeshProUGUI _text;
    /// <summary>
    /// Set by each `updateData` call and read later by `clickInElement` and `clickInInfo`, so a
    /// click acts on the state shown most recently.
    /// </summary>
    private bool _toUnlock = false;
    private Image _unlockButton;

    public GUIArmoryDialogElemnt()
    {
    }
    public void init(GUIArmoryDialog parent, UnitModel info)
    {
        _graphic = transform.Find("Graphic").GetComponent<Image>();
        _unlockButton = transform.Find("UnlockButton").GetComponent<Image>();
        _text = transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>();
        _lock = transform.Find("Lock").GetComponent<Image>();;

        _barrackDialog = parent;
        // The icon is loaded by path under a Resources folder. For example, an export name
        // "archer" loads "gui/units/archer".
        string path = "gui/units/" + info.IconExportName;
        Sprite sprite = Resources.Load<Sprite>(path);
		
    	_graphic.sprite = sprite;
        gameObject.name = "Unit " + info.Name;

        _info = info;
    }

    public void updateData(int barrackLevel, bool clickToUnlock = false)
    {
        _toUnlock = clickToUnlock;

        if (clickToUnlock)
        {
            ToUnlock();
            return;
        }
        else
            _unlockButton.gameObject.SetActive(false);



        // A unit whose required level is above the current level stays locked. For example, a
        // requirement of 3 with `barrackLevel` 2 calls `block` and returns before the white
        // "available" styling is applied.
        if(_info.BuildingUnlockLevel > barrackLevel)
        {
            block();
            return;
        }

        _text.text = _info.Name;
        _text.color = Color.white;
        _lock.gameObject.SetActive(false);

		_graphic.color = Color.white;
	}

    private void block()
    {
        _lock.gameObject.SetActive(true);
        _graphic.color = Color.gray;
        _text.text = "Armory level " + _info.BuildingUnlockLevel.ToString() + " Required";
        _text.color = Color.red;
    }

    /// <summary>
    /// Reuses the locked look but blanks the requirement text, so the unlock button is the only
    /// prompt shown.
    /// </summary>
    private void ToUnlock()
    {
        block();
        _unlockButton.gameObject.SetActive(true);
        _text.text = string.Empty;
    }

    public void clickInElement()
    {
        if(_toUnlock)
        {          
            // The 0.2 second fade matches the 0.2 second timer on the next line, so the dialog is
            // notified only after the lock has faded.
            Singleton<Cocos2D.CCActionManager>.Instance.AddAction(new Cocos2D.CCFadeOut(0.2f), _lock, false);
            SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.2f, new InvokeTimeFinish(clickInInfo), 1);
        }
    }

	public void clickInInfo()
	{
		_barrackDialog.clickInInfo(_info, _toUnlock);
	}
}
