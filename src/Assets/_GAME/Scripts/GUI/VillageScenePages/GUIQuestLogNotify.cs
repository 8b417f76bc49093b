/*
 * Banner that follows the progress of the current area chapter quest. On the first progress event
 * it shows the counter and slides in; later events only update the counter. On completion it makes
 * sure the banner is shown, sets the final counter, swaps to the completed sprite and label, and
 * then ignores further events. Subscriptions made in Awake are removed in OnDestroy unless the
 * game is reloading or quitting.
 */
using Cocos2D;
using GarnoVik;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GUIQuestLogNotify : MonoBehaviour
{
    /// <summary>
    /// Seconds the slide takes.
    /// </summary>
    public float _animationTime = 2.5f;
    public Vector2 _initialPos = new Vector2(0, 80);
    public Vector2 _targetPos = new Vector2(0, -80);
    private bool _isComplete;
    private bool _showing;
    private TextMeshProUGUI _counterText;

    private void Awake()
    {
        QuestSys questSys = DataPersistent.Instance.getMainPlayer().getChapterPerArea().getQuestSys();
        questSys.OnQuestCompleted += onComplete;
        questSys.OnQuestProgressChanged += onProgress;
        _showing = false;
        _counterText = transform.Find("QuestImage/QuestCouterText").GetComponent<TextMeshProUGUI>();
    }

    private void OnDestroy()
    {
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        QuestSys questSys = DataPersistent.Instance.getMainPlayer().getChapterPerArea().getQuestSys();
        questSys.OnQuestCompleted -= onComplete;
        questSys.OnQuestProgressChanged -= onProgress;

        // Actions are removed only while the action manager still exists.
        if (Singleton<CCActionManager>.Instance != null)
        {
            Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(transform);
        }
    }

    protected void onProgress(Quest quest)
    {
        if (_isComplete)
        {
            return;
        }

        int value = quest.getValue();
        int totalValue = quest.getQuestModel().ActionCount;

        // The counter reads progress over the model's action count, for example 3/10.
        _counterText.text = value + "/" + totalValue;

        if (_showing)
        {
            return;
        }

        _showing = true;

        // The offset is scaled by the banner's world X scale, so with scale 0.5, (0,-80) becomes
        // (0,-40); the field itself keeps the scaled value.
        _targetPos *= transform.lossyScale.x;

        Singleton<CCActionManager>.Instance.AddAction(
            new CCMoveBy(_animationTime, _targetPos), 
            transform,
            false
            );
    }

    protected void onComplete(Quest quest)
    {
        if (_isComplete)
        {
            return;
        }

        if (!_showing)
        {
            // Called before _isComplete is set, because onProgress returns at once after
            // completion.
            onProgress(quest);
        }

        int value = quest.getValue();
        int totalValue = quest.getQuestModel().ActionCount;

        _counterText.text = value + "/" + totalValue;

        _isComplete = true;

        string spriteName = "gui_quest_complete_bar";
        // The first Image found on this object or its children gets the sprite.
        GetComponentInChildren<Image>().sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(spriteName);

        string questText = TextModel.findByNameAndReplaceLbs(TID.TID_QUEST_COMPLETED_BTN_TEXT);
        transform.Find("QuestImage/QuestText").GetComponent<TextMeshProUGUI>().text = questText;
    }
}
