/*
 * Shows the remaining construction or upgrade time above a building, refreshed once per second by
 * a coroutine. show sets _upgrading only while the building is creating or upgrading, and OnEnable
 * starts the coroutine when that flag is set. checkTime turns the bar helper's completion time
 * into remaining seconds through GlobalTimePlanner. Position follows the building through the
 * can-build listener.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class BHUDUpgradeBarTimeText : BHUD {

    private TextMeshProUGUI _text;
    private bool _upgrading;

    public override void init() {
        base.init();
        _text = GetComponent<TextMeshProUGUI>();
        _text.color = Color.white;

        setPositionInMiddleTop();
        show();
    }

    private IEnumerator updateTimeCo() {
        // Loops until Unity stops the coroutine, which happens when the GameObject is deactivated
        // or destroyed.
        while (true) {
            checkTime();
            yield return new WaitForSeconds(1);
        }
    }

    protected override void registerAllListeners() {
		if (_bmEntity != null) {
            _bmEntity.getListenersInterface().addCanBuildListener(moveBuilding);
        }
    }

    public override void unRegisterAllListeners() {
        if (_bmEntity != null) {
            (_bmEntity as Building).getListenersInterface().removeCanBuildListener(moveBuilding);
        }
    }

    private bool moveBuilding(bool canBuild) {
        setPositionInMiddleTop();
        return true;
    }

    public override void setPositionInMiddleTop() {
        Point bounds = _bmEntity.getCommonModel().getTotalSize();
        transform.position = (bounds.y * 0.5f * Vector3.up * Constants.BATTLE_MAP_TILE_SIZE_Y * 0.5f) + Vector3.up * _offsetYPosition;
        float posX = _bmEntity.getCenter().x;
        float posY = _bmEntity.getCenter().y;
        transform.setPosition(posX, posY + transform.position.y);
    }

    public override void show() {
        if (_bmEntity != null) {
            // Shows only while creating or upgrading; checkTime runs at once so the text is
            // correct before the first tick.
            if (_bmEntity.getController().isCreating() || _bmEntity.getController().isUpgrading()) {
                _upgrading = true;
                base.show();
                checkTime();
            }
        }
    }

    public override void hide() {
        if (_bmEntity != null && _bmEntity.getCommonModel().getTID() ==TID.TID_BUILDING_WALL) {
            StopCoroutine(updateTimeCo());
            forceHide();
        } else {
            base.hide();
        }
        // The flag is cleared after either branch, so a later OnEnable does not start the
        // coroutine.
        _upgrading = false;
    }

    public void OnEnable() {
        base.OnEnable();
        // Each enable while _upgrading is set starts another coroutine.
        if (_upgrading) {
            StartCoroutine(updateTimeCo());
        }
    }

    private void checkTime() {
        BarHelper barHelper = _bmEntity.getController().getBarHelper();
        // Without a bar helper the text is left unchanged.
        if (barHelper != null) {
            _text.text = TimeUtils.getTimeString(SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(barHelper.getCompletedTimeSec()), false);
        }
    }

    private void OnApplicationPause(bool paused) {
        if (!paused) {
            checkTime();
        }
    }
}
