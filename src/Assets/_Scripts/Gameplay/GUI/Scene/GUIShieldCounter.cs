/*
 * Shows how much shield time the main player has left, as a live countdown. When the main player
 * loads, it draws the current shield once and follows later shield changes. Each change replaces
 * the one registered time planner with a new one while time remains. The planner's ticks go to
 * onTimeChanged, which writes the formatted time, or at zero the no-shield text, and unregisters
 * the planner.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// show shield counter in the game.
/// </summary>
public class GUIShieldCounter : MonoBehaviour
{
    private TextMeshProUGUI _text;
    /// <summary>
    /// At most one planner is registered at a time. Every path that drops the reference unregisters
    /// it first.
    /// </summary>
    private TimePlanner timePlanner;

    private void Awake()
    {
        _text = GetComponentInChildren<TextMeshProUGUI>();
        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += handlePlayerLoaded;
    }

    private void handlePlayerLoaded(Player p, bool isMainPlayer)
    {
        if (isMainPlayer)
        {
            handleOnShieldTimeChanged(p.getPlayerInfo().getShieldCT());
            p.getPlayerInfo().OnShieldTimeChanged -= handleOnShieldTimeChanged;
            p.getPlayerInfo().OnShieldTimeChanged += handleOnShieldTimeChanged;
        }
    }

    private void handleOnShieldTimeChanged(double cTime)
    {
        // cTime is passed to remainingTimeSec to get the seconds left; a value of zero or less
        // means no shield.
        double remaining = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(cTime);

        // The old planner is removed before a new one is made, so repeated shield changes do not
        // leave several countdowns running.
        if (timePlanner != null)
        {
            SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(timePlanner.id);
            timePlanner = null;
        }

        if (remaining > 0)
        {
            // The planner is keyed by this component's GetHashCode() and counts the remaining
            // seconds; its tick callback is set just after creation.
            timePlanner = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanner(GetHashCode(), remaining, cTime, null);
            timePlanner.onTimeChanged = onTimeChanged;
        }

        // Draws the text right away rather than waiting for the first planner tick.
        onTimeChanged(remaining);
    }
    
    private void onTimeChanged(double remaining)
    {
        if (remaining > 0)
        {
            _text.text = TimeUtils.getTimeString(remaining);
        }
        else
        {
            // Reaching zero swaps in the no-shield text and unregisters the finished planner.
            _text.text = TextModel.findByNameAndReplaceLbs(TID.TID_NO_SHIELD_TEXT);
            if (timePlanner != null)
            {
                SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(timePlanner.id);
                timePlanner = null;
            }
        }
    }
	
    private void OnDestroy()
    {
        // During a reload or quit, all cleanup is skipped, including unregistering the planner.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        
        Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().OnShieldTimeChanged -= handleOnShieldTimeChanged;
        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= handlePlayerLoaded;

        if (timePlanner != null)
        {
            SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(timePlanner.id);
            timePlanner = null;
        }
    }
}
