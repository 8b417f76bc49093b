/*
 * Base class for building dialogs, whose kind is chosen by the serialized _type. Awake finds the
 * parent dialog manager and the requirements singleton, and for every type except CONFIG it also
 * looks up the header text. updateData stores the entity for subclasses to render. Disabling the
 * object calls the overridable onDisable, which asks the GUI manager to hide its dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


/// <summary>
/// GUIDialog attached to DialogBuilding.
/// </summary>
public class GUIBuildingDialog : GUIElement
{
    public enum DIALOG_TYPE
    {
        CONFIG = 0,
        INFO,
        UPGRADE,
        BARRACK,
        DEFENSE_ARMY,
        TOWN_HALL,
        SPELL,
        ARMORY,
        ARMY_CAMP,
        RESEARCH_LAB
    }
    
    public DIALOG_TYPE _type;

    protected TextMeshProUGUI _headerText;
    protected GUIBuildingDialogManager _GUIDialogManager; 

    protected Requirements _requirement;

	//Building data to show
    protected BattleMapGameEntity _bmEntity;
    
	protected override void Awake()
	{
		base.Awake();
        _GUIDialogManager = GetComponentInParent<GUIBuildingDialogManager>();
        _requirement = Requirements.Instance;
        if (_type != DIALOG_TYPE.CONFIG)
        {
			Transform headertr;
			headertr = transform.Find ("Dialog/Header/Text/Text");
			// The header is optional, so _headerText stays null when this path is missing.
			if (headertr != null)
            {
				_headerText = headertr.GetComponent<TextMeshProUGUI> ();
            }
        }

	}

    public virtual void updateData(BattleMapGameEntity entity)
    {       
        _bmEntity = entity;
    }

	public override void hide()
	{
        base.hide();
	}

    public DIALOG_TYPE getDialogType()
    {
        return _type;
    }

    protected virtual void onDisable()
    {
        if (_GUIManager != null)
        {
            _GUIManager.hideDialog();
        }
    }

    void OnDisable()
    {
        onDisable();
    }
}
