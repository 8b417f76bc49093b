/*
 * A button on the panel for a selected moving item. init caches "Box" and must run before show.
 * show activates the button, and for BOOST and FINISH_NOW it shows the box with a cost. BOOST
 * takes that cost from the item's move info, and FINISH_NOW gets it from GlobalsModel's gem price
 * for the item's move info. All other types hide the box.
 */
using TMPro;
using UnityEngine;

public class GUIMovableItemButton : MonoBehaviour {

    public PVEMovableItemSelectedGUI.TypeButton _type;

    GameObject _box;
    EResource _res;
    float _cost;

    public void init() {
        _box = transform.Find("Box").gameObject;
    }


    public void show(MovableItem item) {
        gameObject.SetActive(true);

        if (checkIfShowAdicionalInfo()) {
            _box.gameObject.SetActive(true);
            updateButtonData(item);
        } else {
            _box.gameObject.SetActive(false);
        }
    }

    void updateButtonData(MovableItem item) {
        switch (_type) {
            case PVEMovableItemSelectedGUI.TypeButton.BOOST:
                updateBoostButtonData(item);
                break;
            case PVEMovableItemSelectedGUI.TypeButton.FINISH_NOW:
                updateFinishNowButtonData(item);
                break;
            // show never reaches this, since its check admits only BOOST and FINISH_NOW; a type
            // added to that check without a case here throws.
            default:
                throw new System.NotImplementedException();
        }
    }

    void updateBoostButtonData(MovableItem item) {
        float cost = item.getMoveInfo().getBigMapMoveInfoCost();
        setCost(cost);
    }

    void updateFinishNowButtonData(MovableItem item) {
        float cost = GlobalsModel.getGemsPerMarchFinisNow(item.moveInfo);
        setCost(cost);
    }

    public void hide() {
        gameObject.SetActive(false);
    }

    bool checkIfShowAdicionalInfo() {
        return _type == PVEMovableItemSelectedGUI.TypeButton.BOOST || _type == PVEMovableItemSelectedGUI.TypeButton.FINISH_NOW;
    }

    public PVEMovableItemSelectedGUI.TypeButton getTypeButton() {
        return _type;
    }

    public float getCost() {
        return _cost;
    }

    public void setCost(float newCost) {
        _cost = newCost;
        TextMeshProUGUI text = transform.Find("Box/Cost").GetComponent<TextMeshProUGUI>();
        // The float is printed with ToString, e.g. 150 shows "150" and 2.5 shows "2.5".
        text.text = _cost.ToString();
    }
}
