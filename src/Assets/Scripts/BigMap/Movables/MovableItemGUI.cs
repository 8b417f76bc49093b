// The world GUI over a march on the big map: selection ring, "ready" button, owner name and remaining time, kept up to date from the MovableItem's events.
using TMPro;
using UnityEngine;

/// <summary>
/// Needs a MovableItem on the same GameObject; init reads it and subscribes to its events, so init
/// must run before updates are expected.
/// </summary>
public class MovableItemGUI : MonoBehaviour
{
    private static readonly Color MAIN_PLAYER_RING_COLOR = new Color(0.2f, 0.9f, 0.2f, 1f);
    private static readonly Color OTHER_PLAYER_RING_COLOR = new Color(0.9f, 0.2f, 0.2f, 1f);

    public SpriteRenderer ringSR;
    public GameObject readyBtn;
    public TextMeshPro readyBtnText;
    public TextMeshPro nameText;
    public TextMeshPro timeText;

    private MovableItem movableItem;
    private bool mainPlayer;

    public void init(bool isMainPlayer)
    {
        mainPlayer = isMainPlayer;
        movableItem = GetComponent<MovableItem>();

        ringSR.color = isMainPlayer ? MAIN_PLAYER_RING_COLOR : OTHER_PLAYER_RING_COLOR;
        ringSR.enabled = movableItem.isSelected();
        nameText.text = movableItem.getMoveInfo().name;
        // The time text and ready button are set once from the item's current time; later updates
        // arrive through OnTimeChanged.
        onTimeChanged(TimeUtils.getTimeString(movableItem.getTimeSec()));

        movableItem.OnTimeChanged += onTimeChanged;
        movableItem.OnMovableItemSelectedChanged += onSelectedChanged;
    }

    private void onTimeChanged(string newTime)
    {
        timeText.text = newTime;
        // The ready button shows only for the main player's march while it waits at its
        // destination node, and it is re-checked on every time update.
        readyBtn.SetActive(mainPlayer && movableItem.waitAtDestNode());
    }

    private void onSelectedChanged(bool selected)
    {
        ringSR.enabled = selected;
    }

    private void OnDestroy()
    {
        // During a reload or while the application quits, unsubscribing is skipped.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        if (movableItem != null)
        {
            movableItem.OnTimeChanged -= onTimeChanged;
            movableItem.OnMovableItemSelectedChanged -= onSelectedChanged;
        }
    }
}
