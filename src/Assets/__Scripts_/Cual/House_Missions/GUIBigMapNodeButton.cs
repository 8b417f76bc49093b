/*
 * A button on the panel for a selected big-map node; its type decides whether the "Box" child
 * appears and what it shows. init must run before show, because show and the cooldown loop use the
 * cached Box object. Only the MOVE_BASE type shows the box, and it keeps it only while the main
 * player's move-base cooldown is above zero. During that time a coroutine rewrites the remaining
 * time each second and hides the box when the cooldown ends. setCost stores a number and writes it
 * into the "Box/Cost" text, and hide stops the loop and deactivates the button.
 */
using TMPro;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class GUIBigMapNodeButton : MonoBehaviour {

    public PVEBigMapNodeSelectedGUI.TypeButton _type;

    GameObject _box;
    EResource _res;
    float _cost;


    public void init() {
        // Caches the "Box" child; show, the cooldown update and the coroutine all use it, so they
        // fail if init has not been called.
        _box = transform.Find("Box").gameObject;
    }

    public void show(BigMapGraphNode node) {
        gameObject.SetActive(true);

        // Only MOVE_BASE passes this check, so show reaches updateButtonData only for that type.
        if (checkIfShowAdicionalInfo()) {
            _box.gameObject.SetActive(true);
            updateButtonData(node);
        } else {
            _box.gameObject.SetActive(false);
        }
    }

    void updateButtonData(BigMapGraphNode node) {
        switch (_type) {
            case PVEBigMapNodeSelectedGUI.TypeButton.ATTACK:
                updateAttackButtonData(node);
                break;
            case PVEBigMapNodeSelectedGUI.TypeButton.SCOUT:
                updateScoutkButtonData(node);
                break;
            case PVEBigMapNodeSelectedGUI.TypeButton.MOVE_BASE:
                updateMoveBaseButtonData(node);
                break;
        }
    }

    void updateAttackButtonData(BigMapGraphNode node) {
        float cost = 100;
        setCost(cost);
    }

    void updateScoutkButtonData(BigMapGraphNode node) {
        float cost = 100;
        setCost(cost);
    }

    void updateMoveBaseButtonData(BigMapGraphNode node) {
        // The cooldown is cut to whole seconds, e.g. 0.7 s becomes 0, which hides the box while a
        // fraction of a second remains.
        int cooldown = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys().getRemainingColdDownSec();
        if (cooldown > 0) {
            // Stopping earlier loops first keeps a single refresh coroutine when show is called
            // again while the cooldown runs.
            StopAllCoroutines();
            StartCoroutine(upateValueCo());

            _box.SetActive(true);
        } else {
            _box.SetActive(false);
        }
    }

    IEnumerator upateValueCo() {
        while (true) {
            // The cooldown is read again on every pass, so the loop ends on the first pass that
            // sees zero or less.
            double cooldown = Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys().getRemainingColdDownSec();
            if (cooldown <= 0) {
                break;
            }

            TextMeshProUGUI text = transform.Find("Box/Cost").GetComponent<TextMeshProUGUI>();
            text.text = TimeUtils.getTimeString(cooldown, false, 2);
            
            // One refresh per second; the text can lag the real cooldown by up to a second.
            yield return new WaitForSeconds(1f);
        }
        _box.SetActive(false);
    }

    public void hide() {
        // Ends the cooldown loop before the button is deactivated.
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    bool checkIfShowAdicionalInfo() {
        return _type == PVEBigMapNodeSelectedGUI.TypeButton.MOVE_BASE;
    }

    public PVEBigMapNodeSelectedGUI.TypeButton getTypeButton() {
        return _type;
    }

    public float getCost() {
        return _cost;
    }

    public void setCost(float newCost) {
        _cost = newCost;
        // The Cost text is looked up on every call and enabled, so the cost shows even if the
        // label was disabled before.
        TextMeshProUGUI text = transform.Find("Box/Cost").GetComponent<TextMeshProUGUI>();
        text.enabled = true;
        text.text = _cost.ToString();
    }
}
