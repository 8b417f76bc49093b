/*
 * Drives the panel that shows the item being researched, with a countdown and a finish-now price
 * in gems. The public init must be called before updateData: it finds the child widgets, keeps the
 * parent dialog and the model, and caches the item's name and TID. updateData then stores the
 * TimePlanner, writes the next-level caption and refreshes the time and gem price once a second
 * until the object is disabled. Finishing early goes through a confirmation dialog, and once the
 * gems are spent the amount is passed to the parent dialog.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIResearchLabProduction : MonoBehaviour
{

    GUIResearchLabDialog _researchLabDialog;


    ICommonModel _elemntResearching;


    TextMeshProUGUI _upgradingText;
    Image _graphic;
    TextMeshProUGUI _finishNowCost;
    TextMeshProUGUI _time;
    TimePlanner _timePlanner;
    TID _tidUpgrading;

    string _nameUpgrading;
    int _invokeId;

    public void init(GUIResearchLabDialog parent, ICommonModel model) {
       
        init(parent);

        _elemntResearching = model;

        Sprite sprite = _elemntResearching.getUIBigSprite();
        _graphic.sprite = sprite;

        _nameUpgrading = TextModel.findByNameAndReplaceLbs(_elemntResearching.getNameTID());

        _tidUpgrading = _elemntResearching.getTID();
      
    }

    void init(GUIResearchLabDialog parent)
    {
        _researchLabDialog = parent;
        _upgradingText = transform.Find("UpgradingUnitText").GetComponent<TextMeshProUGUI>();
        _time = transform.Find("TimeText").GetComponent<TextMeshProUGUI>();
        _graphic = transform.Find("ItemImage").GetComponent<Image>();
        _finishNowCost = transform.Find("FinishNowButton/Cost").GetComponent<TextMeshProUGUI>();

    }

    public void updateData(TimePlanner timePlanner)
    {
        _timePlanner = timePlanner;
        // The caption shows the level being reached, one above the stored research level; for
        // example, a stored level of 3 shows level 4.
        int newLevel = DataPersistent.Instance.getMainPlayer().getReserachInfo().getLevel(_tidUpgrading) + 1;

        string levelTxt = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_LEVEL);

        _upgradingText.text = _nameUpgrading + " " + levelTxt + " " + newLevel;
        updateEverySecond();

        // The direct call above fills the texts at once. The repeating call starts after 1 second
        // and runs every second until OnDisable cancels it.
        InvokeRepeating("updateEverySecond", 1f, 1f);
    }

    void updateEverySecond()
    {
        _time.text =TimeUtils.getFullTimeString(_timePlanner.remainingTotalTimeSec);
        _finishNowCost.text = getGems().ToString();
    }

    int getGems()
    {
        return DataPersistent.Instance.getMainPlayer().getResourceM().gemsForTime((float)_timePlanner.remainingTotalTimeSec);
    }

    public void clickInFinishNow()
    {
        GUIConfirmationDialogInfo confirmParams = new GUIConfirmationDialogInfo();

        confirmParams.headerText    = TID.TID_FINISH_NOW_HEADER;
        confirmParams.mainText      = TID.TID_FINISH_NOW_UPGRADE;

        string unitName = TextModel.findByNameAndReplaceLbs(_elemntResearching.getNameTID());

        confirmParams.mainTextParameters.Add(new System.Collections.Generic.KeyValuePair<string, string>("<current>",unitName) );
        confirmParams.mainTextParameters.Add(new System.Collections.Generic.KeyValuePair<string, string>("<numberToUpdate>",getGems().ToString()) );
        // getGems is handed over as a method rather than a value, so the dialog can ask for a
        // fresh price instead of the one computed when it opened.
        confirmParams.methodUpdateText = getGems;
        confirmParams.buttonAmountMethod = getGems;
        confirmParams.updateText = true;
        confirmParams.acceptMethod = acceptFinishNow;


        GUIManager.Instance.showConfirmationDialog(confirmParams);
    }

    void acceptFinishNow()
    {

        // The price is computed again when the player accepts, and the parent is told to finish
        // only if spendGems reports success.
        int gems = getGems();

        if (GUIManager.Instance.spendGems(gems))
        {

            _researchLabDialog.clickInFinishNow(gems);
        }
    }

    void OnDisable()
    {
        CancelInvoke();
    }

}
