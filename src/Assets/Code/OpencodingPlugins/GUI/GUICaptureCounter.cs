/*
 * Shows the main player's PVE capture summary. When a player is loaded, it hides all four labels
 * if nothing is captured; otherwise it sums per-hour gold and food over every captured node and
 * writes the capture count against the MAX_PVE_CAPTURE global. Loads of other players are ignored,
 * and the subscription is dropped on destroy except during a reload or quit.
 */
using System.Collections.Generic;
using UnityEngine;

using TMPro;

public class GUICaptureCounter : MonoBehaviour
{
    TextMeshProUGUI _headerText;

    TextMeshProUGUI _counterText;
    TextMeshProUGUI _goldPerHour;
    TextMeshProUGUI _foodPerHour;

    void Awake()
    {
        _headerText     = transform.Find("CaptureText").GetComponent<TextMeshProUGUI>();
        _counterText    = transform.Find("Text").GetComponent<TextMeshProUGUI>();
        _goldPerHour    = transform.Find("GoldText").GetComponent<TextMeshProUGUI>();
        _foodPerHour    = transform.Find("FoodText").GetComponent<TextMeshProUGUI>();

        // The labels are filled only when this event fires.
        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += this.onPlayerWasLoaded;
    }

    void onPlayerWasLoaded(Player p, bool isMainPlayer)
    {
        if (!isMainPlayer)
            return;

        CaptureManager captureMan = Singleton<DataPersistent>.Instance.getMainPlayer().getCaptureMan();

        int captureNumber = captureMan.getCurrentCapNumber();
        int maxCapNumber = BaseModel<GlobalsModel>.FindByName("MAX_PVE_CAPTURE").NumberValue;

        // A count of zero or less hides all four labels and skips the sums.
        if (captureNumber <= 0)
        {
            _headerText.gameObject.SetActive(false);
            _counterText.gameObject.SetActive(false);
            _goldPerHour.gameObject.SetActive(false);
            _foodPerHour.gameObject.SetActive(false);
            return;
        }

        _headerText.gameObject.SetActive(true);
        _counterText.gameObject.SetActive(true);
        _goldPerHour.gameObject.SetActive(true);
        _foodPerHour.gameObject.SetActive(true);

        List<CaptureInfo> capInfo = captureMan.getCapturePVE();
        TID tid;
        int lvl;
        BigMapNodeModel bigMapNodeMod;

        int goldPerHour = 0;
        int foodPerHour = 0;

        for (int i = 0; i < capInfo.Count; i++)
        {
            tid = capInfo[i].PVEType;
            lvl = capInfo[i].PVELvl;
            // Rates come from the node model for each capture's type and level; for example,
            // captures giving 10 and 25 gold per hour produce "/hr 35" after the gold name.
            bigMapNodeMod = BaseModel<BigMapNodeModel>.getByTID(tid, lvl);
            foodPerHour += bigMapNodeMod.FoodCaptureH;
            goldPerHour += bigMapNodeMod.GoldCaptureH;
        }


        // Two of five captures reads "2/5"; the count is not clamped to the maximum.
        _counterText.text = captureNumber + "/" + maxCapNumber;
        string resourceName = ResourceModel.getResourceTIDName(EResource.GOLD);
        _goldPerHour.text = TextModel.findByNameAndReplaceLbs(resourceName) + "/hr " + goldPerHour;
        resourceName = ResourceModel.getResourceTIDName(EResource.FOOD);
        _foodPerHour.text = TextModel.findByNameAndReplaceLbs(resourceName) + "/hr " + foodPerHour;

    }
    void OnDestroy()
    {
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
            return;

        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= this.onPlayerWasLoaded;
    }
}
