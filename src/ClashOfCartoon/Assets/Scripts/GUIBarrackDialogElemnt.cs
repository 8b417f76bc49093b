/*
 * Drives one unit tile of the barrack training dialog. `init` binds a unit model, takes its icon
 * from the sprite cache and writes the level label. It also registers `clickInElement` with the
 * tile's `GUIHoldElement`, so a held press repeats training clicks. `updateData` first rebinds the
 * tile if the player's researched level has changed. It then either locks the tile behind a
 * barrack level or shows the training cost, coloured by whether the player can pay it. Clicks
 * report the tile's locked and affordable flags to the parent dialog, which decides what to do.
 */
using UnityEngine;
using UnityEngine.UI;
using GarnoVik.Loading;

public class GUIBarrackDialogElemnt : MonoBehaviour {
	/// <summary>
	/// Tint applied to the icon while locked; it is set in the inspector and converted implicitly
	/// from Vector4 to Color.
	/// </summary>
	public Vector4 _lockColor;
    private GUIBarrackDialog			_barrackDialog;

	private	UnitModel					_info;
    private Image _background;
	private Image _graphic;
    private Image _botImage;
    private Image _lock;
    private Image _resourceImage;
    private TMPro.TextMeshProUGUI _cost;
    private TMPro.TextMeshProUGUI _leverReq;
    private TMPro.TextMeshProUGUI _level;

    /// <summary>
    /// Cached result of the last affordability check, passed on with every click so the dialog need
    /// not recheck.
    /// </summary>
    private bool _enoughResource = false;
    /// <summary>
    /// While true, `checkCost` leaves the emptied cost text alone.
    /// </summary>
    private bool _block = false;

    public GUIBarrackDialogElemnt()
    {
    }
    public void init(GUIBarrackDialog parent, UnitModel info)
    {
        _background = GetComponent<Image>();
        _graphic = transform.Find("Graphic").GetComponent<Image>();
        _botImage = transform.Find("downImage").GetComponent<Image>();
        _cost = transform.Find("Cost").GetComponent<TMPro.TextMeshProUGUI>();
        _leverReq = transform.Find("LevelReq").GetComponent<TMPro.TextMeshProUGUI>();
        _level = transform.Find("LevelText").GetComponent<TMPro.TextMeshProUGUI>();
        _resourceImage = (Image)transform.Find("Cost/Resource").GetComponent(typeof(Image));
        _lock = transform.Find("Lock").GetComponent<Image>();

        _barrackDialog = parent;
        Sprite sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(info.IconExportName);
        _level.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, new System.Collections.Generic.KeyValuePair<string, string>("<level>", info.Level.ToString()));
        _graphic.sprite = sprite;
        gameObject.name = "Unit " + info.Name;

        _info = info;
		// Hold-to-repeat: each timed repeat from `GUIHoldElement` calls `clickInElement` as if
		// tapped again.
		GetComponent<GUIHoldElement>().init(clickInElement);
    }

	public void updateData(int barrackLevel, bool clickable)
	{ 
		// When the research level differs from the bound model, `init` runs again with the model
		// for the researched level, so the icon, level text and cost follow upgrades. For example,
		// a tile bound to level 1 after research to level 2 is rebound to the level-2 model.
		int researched = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(_info.TID);
		if (researched != _info.Level)
			init(_barrackDialog, BaseModel<UnitModel>.getByTID(_info.TID, researched));
		if(_info.BuildingUnlockLevel > barrackLevel)
		{
			block();
			return;
		}

		_background.color = Color.white;
        // `_block` must be cleared before `checkCost`, or `checkCost` would return early and leave
        // the cost text empty.
        _block = false;
		checkCost();
        Sprite resourceSprite = ResourceModel.getResourceIcon(_info.TrainingResource);
        _resourceImage.sprite = resourceSprite;
        if (!_resourceImage.gameObject.activeSelf)
            _resourceImage.gameObject.SetActive(true);

        if (!_botImage.gameObject.activeSelf)
            _botImage.gameObject.SetActive(true);


        if (_lock.gameObject.activeSelf)
            _lock.gameObject.SetActive(false);

        if (_leverReq.gameObject.activeSelf)
            _leverReq.gameObject.SetActive(false);

        _graphic.color = Color.white;
	}

	/// <summary>
	/// Public so the dialog can re-colour costs when resources change without a full `updateData`.
	/// </summary>
	public void checkCost()
	{
        if (_block)
            return;

		_cost.text = string.Empty + _info.TrainingCost;
		// The resource name is upper-cased to match the enum member names. For example, "elixir"
		// parses as `EResource.ELIXIR`, assuming that member exists; a name with no matching
		// member makes `Enum.Parse` throw.
		EResource res =	(EResource) System.Enum.Parse(typeof(EResource), _info.TrainingResource.ToUpper());
		
		if(Singleton<Requirements>.Instance.haveEnoughResource(res, _info.TrainingCost))
		{
			_cost.color = Color.white;
			_enoughResource = true;
		}
		else
		{
			_cost.color = Color.red;
			_enoughResource = false;
		}
	}

	private void block()
	{
        
        _cost.text = string.Empty;
        _block = true;
        // Fixed blue-grey background that marks a locked tile.
        _background.color = new Vector4(0.5764f, 0.6039f, 0.66666f, 1);
        if (!_leverReq.gameObject.activeSelf)
            _leverReq.gameObject.SetActive(true);

        if(!_lock.gameObject.activeSelf)
            _lock.gameObject.SetActive(true);

        if (_botImage.gameObject.activeSelf)
            _botImage.gameObject.SetActive(false);

        if (_resourceImage.gameObject.activeSelf)
            _resourceImage.gameObject.SetActive(false);


        _graphic.color = _lockColor;


        string textToReplace = TextModel.findByNameAndReplaceLbs(TID.TID_BARRACK_DIALOG_BARRACK_LEVEL_REQUIRED, new System.Collections.Generic.KeyValuePair<string, string>("<level>", _info.BuildingUnlockLevel.ToString()));
        _leverReq.text = textToReplace;
        _leverReq.color = new Color(1, 0.4f, 0.4f);
	}

	/// <summary>
	/// Passes the locked and affordable flags so the dialog can choose between training, a warning
	/// or nothing.
	/// </summary>
	public void clickInElement()
	{
		_barrackDialog.clickInUnit(_info, _block, _enoughResource);
	}

	public void clickInInfo()
	{
		_barrackDialog.clickInInfo(_info);
	}
}
