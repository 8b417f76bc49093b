/*
 * Drives a filled Image as the progress bar for a building's construction or upgrade. init starts
 * it at once if the building is already creating or upgrading; otherwise it stays hidden. Starting
 * resets the fill to 0 and reads the current fraction, and while _upgrading is set, LateUpdate
 * re-reads it every frame from the controller's bar helper. finishUpgrade hides and disables the
 * bar, and hide clears _upgrading, which stops the per-frame refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDUpgradeBar : BHUD {

    private Image _bar;
    public Color _defaultColor = Color.white;
    private bool _upgrading;

    public override void init() {
        base.init();
        _bar = GetComponent<Image>();
        _bar.color = _defaultColor;

        if (_bmEntity.getController().isCreating() || _bmEntity.getController().isUpgrading()) {
            startUpgrade();
        } else {
            hide();
        }
    }

    protected override void registerAllListeners() {
        _bmEntity.getListenersInterface().addStartUpgradeListener(startUpgrade);
        _bmEntity.getListenersInterface().addFinishUpgradeListener(finishUpgrade);

    }

    public override void unRegisterAllListeners() {
        if (_bmEntity != null) {
            _bmEntity.getListenersInterface().removeStartUpgradeListener(startUpgrade);
            _bmEntity.getListenersInterface().removeFinishUpgradeListener(finishUpgrade);
        }
    }

    private void startUpgrade() {
        enabled = true;
        _upgrading = true;
        resetBar();
        checkBar();
        show();
    }

    private void finishUpgrade(bool ok) {
        hide();
        enabled = false;
    }

    public override void show() {
        if (_bmEntity != null) {
            // The bar appears only while upgrading, removing, creating or pre-creating; in any
            // other state show does nothing.
            if (_bmEntity.getController().isUpgrading() || _bmEntity.getController().isRemoving() || _bmEntity.getController().isCreating() || _bmEntity.getController().isPreCreating()) {
                base.show();
            }
        }
    }

    public override void hide() {
        _upgrading = false;
        // Walls use forceHide instead of the base hide.
        if (_bmEntity != null && _bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_WALL) {
            forceHide();
        } else {
            base.hide();
        }
    }

    private void resetBar() {
        _bar.fillAmount = 0;
    }

    private void checkBar() {
        float percent = _bmEntity.getController().getBarHelper().getPertentageCompletedInversed();
        if (float.IsNaN(percent)) {
            // A NaN fraction is shown as a full bar.
            percent = 1;
        }
        _bar.fillAmount = percent;
    }

    private void LateUpdate() {
        if (!_upgrading) {
            return;
        }
        checkBar();
    }

    /// <summary>
    /// Refreshes the bar as soon as the application resumes, without waiting for the next frame.
    /// </summary>
    private void OnApplicationPause(bool paused) {
        if (!paused) {
            checkBar();
        }
    }

}
