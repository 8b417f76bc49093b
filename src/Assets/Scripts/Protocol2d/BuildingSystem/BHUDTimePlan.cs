/*
 * Shows a countdown text for a building's time planner while the building is selected.
 * trackPlanner hooks the planner's onTimeChanged callback to updateGUI, which writes the optional
 * pre- and post-text around the formatted remaining time. unTrackPlanner clears that callback,
 * hides the hierarchy and disables the component. show fetches the building's current planner each
 * time, so the countdown follows whichever timer the building has at that moment.
 */
using TMPro;
using UnityEngine;

public class BHUDTimePlan : BHUD {

    public struct TextWrapper {
        public string preText;
        public string postText;
        
        /// <summary>
        /// A null pre- or post-text is stored as an empty string; the post-text may be omitted.
        /// </summary>
        public TextWrapper(string preText, string postText = null) {
            this.preText = preText != null ? preText : string.Empty;
            this.postText = postText != null ? postText : string.Empty;
        }

        public string getText(TimePlanner timePlanner) {
            // With preText "Ends in " and 90 seconds remaining, the result is "Ends in " followed
            // by the TimeUtils string for 90 seconds.
            return preText + TimeUtils.getTimeString(timePlanner.remainingTotalTimeSec) + postText;
        }

    }


    private TextMeshProUGUI timeText;
    private TimePlanner timePlanner;


    private TextWrapper textWrapper;
    public void setTextWraper(TextWrapper textWrapper) {
        this.textWrapper = textWrapper;
    }

    private void Awake() {
        Transform self = this.transform;
        // A descendant named "TimeText" with a TextMeshProUGUI is required; the whole hierarchy
        // starts invisible.
        timeText = self.Search("TimeText").GetComponent<TextMeshProUGUI>();

        SwapVisibilityHelper.setVisibleRecursive(this.transform, false);
    }

    public void trackPlanner(TimePlanner timePlanner) {
        if (timePlanner != null) {
            this.timePlanner = timePlanner;
            // This is an assignment, not +=, so it replaces any other callback on the planner; a
            // second HUD tracking the same planner takes the callback over.
            this.timePlanner.onTimeChanged = updateGUI;

            SwapVisibilityHelper.setVisibleRecursive(this.transform, true);
            this.enabled = true;

            updateGUI(timePlanner.remainingTotalTimeSec);
        } else {
            // A null planner destroys this HUD's GameObject instead of hiding it.
            Destroy(this.gameObject);
        }
    }

    public void unTrackPlanner() {
        if (this.timePlanner != null) this.timePlanner.onTimeChanged = null;
        this.timePlanner = null;
        SwapVisibilityHelper.setVisibleRecursive(this.transform, false);

        this.enabled = false;

    }


    private void updateGUI(double t) {
        // The argument is ignored; the time is read back from the tracked planner.
        timeText.text = textWrapper.getText(timePlanner);
    }

    public override void init() {
        base.init();
        hide();
        setPositionInMiddleTop();
    }

    protected override void registerAllListeners() {
        base.registerAllListeners();
        _bmEntity.getListenersInterface().addSelectedListener(selectedListener);

    }

    public override void unRegisterAllListeners() {
        base.unRegisterAllListeners();
        _bmEntity.getListenersInterface().removeSelectedListener(selectedListener);

    }

    private bool selectedListener(bool selected) {
        if (selected && !_bmEntity.getController().isPreCreating()) {
            show();
        } else {
            hide();
        }
        return true;
    }

    public override void show() {
        // trackPlanner runs before base.show, so a building without a planner destroys the HUD
        // before it is shown.
        Building building = _bmEntity as Building;
        trackPlanner(building.getTimePlanner());

        base.show();
    }




}
