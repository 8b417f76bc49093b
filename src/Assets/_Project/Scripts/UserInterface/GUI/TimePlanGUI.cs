/*
 * Shows a TimePlanner's remaining time as text between a fixed prefix and suffix. trackPlanner
 * hooks updateGUI into the planner's onTimeChanged, shows the hierarchy and draws once.
 * unTrackPlanner hides the hierarchy and drops the planner.
 */
using UnityEngine;
using TMPro;

/* Use to display time countdown in GUI. Timer is updated every second when its active*/
public class TimePlanGUI : MonoBehaviour {

	private TextWrapper textWrapper;

	private TextMeshProUGUI timeText;

	private TimePlanner timePlanner;

	private void Awake() {
		Transform root = transform;

		timeText = root.Search("TimeText").GetComponent<TextMeshProUGUI>();

		SwapVisibilityHelper.setVisibleRecursive(root, false);
	}

	public void setTextWraper(TextWrapper textWrapper) {
		this.textWrapper = textWrapper;
	}

	public void trackPlanner(TimePlanner timePlanner) {
		this.timePlanner = timePlanner;
		// Assignment replaces any other handler on the planner. unTrackPlanner leaves this handler
		// attached, so updateGUI returns early once timePlanner is null.
		this.timePlanner.onTimeChanged = updateGUI;

		SwapVisibilityHelper.setVisibleRecursive(transform, true);

		enabled = true;

		updateGUI(this.timePlanner.remainingTotalTimeSec);
	}

	public void unTrackPlanner() {
		timePlanner = null;

		SwapVisibilityHelper.setVisibleRecursive(transform, false);
		enabled = false;
	}

	private void updateGUI(double t) {
		if (timePlanner == null) {
			return;
		}
		timeText.text = textWrapper.getText(timePlanner);
	}

	public struct TextWrapper {
		public string preText;
		public string postText;

		/// <summary>
		/// Nulls become empty strings. A default TextWrapper has null fields, which concatenation
		/// also treats as empty.
		/// </summary>
		public TextWrapper(string preText, string postText = null) {
			this.preText = preText != null ? preText : string.Empty;
			this.postText = postText != null ? postText : string.Empty;
		}

		public string getText(TimePlanner timePlanner) {
			return preText + TimeUtils.getTimeString(timePlanner.remainingTotalTimeSec) + postText;
		}
	} 
}
