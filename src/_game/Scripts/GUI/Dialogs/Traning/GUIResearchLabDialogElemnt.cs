/*
 * Represents one unit or spell tile in the research lab list. init stores the parent dialog, finds
 * the child widgets and records either the unit or the spell model, and later calls choose their
 * path by whether the unit model is null. updateData reloads the model for the player's current
 * research level and works out the upgrade cost, the lab level needed and whether the top level
 * has been reached. updateGUI then chooses one of three layouts: maximum level, lab level too low,
 * or the cost display. A click passes the current model to the parent dialog.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIResearchLabDialogElemnt : MonoBehaviour
{
    GUIResearchLabDialog _researchDialog;
    UnitModel _unitModel;
    public SpellModel _spellModel;
    Image _background;
    Image _graphic;
    TextMeshProUGUI _levelReq;
    GameObject _maxLevel;
    Image _resourceImage;
    TextMeshProUGUI _cost;
    TextMeshProUGUI _level;
    Image _downImage;

    private void init(GUIResearchLabDialog parent)
    {

        _researchDialog = parent;
        _background = GetComponent<Image>();

        _graphic = transform.Find("Graphic").GetComponent<Image>();


        _levelReq = transform.Find("LevelReq").GetComponent<TextMeshProUGUI>();
        _cost = transform.Find("Cost").GetComponent<TextMeshProUGUI>();
        _downImage = transform.Find("downImage").GetComponent<Image>();
        _level = transform.Find("Level").GetComponent<TextMeshProUGUI>();
        _resourceImage = transform.Find("Cost/Resource").GetComponent<Image>();
        _maxLevel = transform.Find("MaxLevel").gameObject;
    }

    public void init<T>(GUIResearchLabDialog parent, T data) where T : BaseModel<T>
    {
        init(parent);

        // Casting to object lets the generic T be tested against UnitModel. Anything that isn't a
        // UnitModel is treated as a spell, and `as` leaves _spellModel null for any other type.
        if (((object)data) is UnitModel)
        {
            _unitModel = data as UnitModel;
            initUnit();
        }
        else
        {

            _spellModel = data as SpellModel;
            initSpell();
        }
    }

    void initUnit()
    {


        _graphic.sprite =  _unitModel.getUISprite();

        this.gameObject.name = "Unit " + _unitModel.Name;
    }
    void initSpell()
    {
        _graphic.sprite = _spellModel.getUISprite();

        this.gameObject.name = "Spell " + _spellModel.Name;

    }



    public void updateData(ResearchLab researchLab,bool researchingAny, TID tidResearching)
    {
        if(_unitModel !=null)
            updateUnit(researchLab,researchingAny, tidResearching);
        else
            updateSpell(researchLab,researchingAny, tidResearching);

    }


    void updateUnit(ResearchLab researchLab,bool researchingAny, TID tidResearching)
    {

        int level = DataPersistent.Instance.getMainPlayer().getReserachInfo().getLevel(_unitModel.TID);

        // The cached model is replaced by the record for the player's level, so the cost and
        // resource below are read from that record.
        if (level != _unitModel.Level)
        {
            _unitModel = UnitModel.getByTID(_unitModel.getTID() ,level );
        }


        EResource resource = (EResource)Enum.Parse(typeof(EResource), _unitModel.UpgradeResource.ToUpper());
        int cost = _unitModel.UpgradeCost;
        // A level at or above the level count counts as maxed. Mathf.Min clamps the lookup index
        // so it never passes the last level; for example, a count of 5 with level 7 looks up level
        // 5.
        int maxLevelUnit = UnitModel.getLevelCount(_unitModel.TID);
        bool maxLevel = maxLevelUnit <= level;
        int indexLvl = Mathf.Min(maxLevelUnit, level);
        int labLevel = UnitModel.getByTID(_unitModel.TID, indexLvl).ResearchLabLevel;
        // TID equality marks this tile as the one currently being researched.
        bool isResearching = tidResearching == _unitModel.TID;
        updateGUI(researchLab,researchingAny, level, resource, cost, labLevel,maxLevel,isResearching);
    }

    void updateSpell(ResearchLab researchLab, bool researchingAny, TID tidResearching)
    {

        int level = DataPersistent.Instance.getMainPlayer().getReserachInfo().getLevel(_spellModel.TID);

        if (level != _spellModel.Level)
        {
            _spellModel = SpellModel.getByTID(_spellModel.getTID() , level);
        }


        EResource resource = (EResource)Enum.Parse(typeof(EResource), _spellModel.UpgradeResource.ToUpper());
        int cost = _spellModel.UpgradeCost;
        int maxLevelUnit = SpellModel.getLevelCount(_spellModel.TID);
        bool maxLevel = maxLevelUnit <= level;
        int indexLvl = Mathf.Min(maxLevelUnit, level);
        // Spells read LaboratoryLevel where units read ResearchLabLevel; otherwise this path
        // matches updateUnit.
        int labLevel = SpellModel.getByTID(_spellModel.TID, indexLvl).LaboratoryLevel;
        bool isResearching = tidResearching == _spellModel.TID;

        updateGUI(researchLab, researchingAny, level, resource, cost, labLevel, maxLevel,isResearching);
    }

    void updateGUI(ResearchLab researchLab, bool researchingAny, int level, EResource resource, int cost, int labLevel, bool maxLevel, bool isResearching)
    {

        KeyValuePair<string, string> levelKey = new KeyValuePair<string, string>("<level>",level.ToString());
        _level.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI,levelKey);

        // The tile being researched stays white, and other tiles turn grey while any research runs
        // or when they are maxed. The branches below can still override this colour.
        if (isResearching)
        {
            _background.color = Color.white;
        }
        else if (researchingAny || maxLevel)
        {
            _background.color = Color.gray;
        }
        else
        {
            _background.color = Color.white;
        }

        // Maxed tiles are always grey. They hide the requirement and the cost, show the max-level
        // marker and scale the picture colour, alpha included, to 0.6.
        if (maxLevel)
        {


            _background.color = Color.gray;

            _levelReq.gameObject.SetActive(false);
            _resourceImage.gameObject.SetActive(false);
            _cost.gameObject.SetActive(false);
            _maxLevel.gameObject.SetActive(true);
            _downImage.gameObject.SetActive(false);
            _graphic.color = Vector4.one*0.6f;

        }
        else if (researchLab.buildingModel.Level < labLevel)
        {
            KeyValuePair<string, string> labKey = new KeyValuePair<string, string>("<level>", labLevel.ToString());
            _levelReq.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_RESEARCH_LAB_CANNOT_RESEARCH_NO_LEVEL, labKey);

            _background.color = Color.gray;

            _levelReq.gameObject.SetActive(true);
            _resourceImage.gameObject.SetActive(false);
            _cost.gameObject.SetActive(false);
            _maxLevel.gameObject.SetActive(false);
            _downImage.gameObject.SetActive(false);
            _graphic.color = Vector4.one * 0.6f;
        }
        else
        {
            Sprite resourceImage = ResourceModel.getResourceIcon(resource);
            _resourceImage.sprite = resourceImage;


            _cost.text = cost.ToString();

            // A red cost marks an upgrade the player can't currently afford.
            if (!Requirements.Instance.haveEnoughResource(resource, cost))
            {
                _cost.color = Color.red;
            }
            else
            {
                _cost.color = Color.white;
            }
            _levelReq.gameObject.SetActive(false);
            _resourceImage.gameObject.SetActive(true);
            _cost.gameObject.SetActive(true);
            _maxLevel.gameObject.SetActive(false);
            _downImage.gameObject.SetActive(true);
            _graphic.color =  Vector4.one ;
        }
    }


    /// <summary>
    /// The null check on _unitModel picks the overload, matching the model that init recorded.
    /// </summary>
    public void clickInElement()
    {
        if(_unitModel!=null)
            _researchDialog.clickInElement(_unitModel);
        else
            _researchDialog.clickInElement(_spellModel);
    }

}
