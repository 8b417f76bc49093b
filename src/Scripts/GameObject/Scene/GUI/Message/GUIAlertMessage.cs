/*
 * One pooled alert line. init sets its text, color and position, then schedules a Cocos2D sequence
 * that waits the given time and fades the text over _timeToFade seconds. The owning manager shifts
 * the line upward as newer messages arrive and reclaims it through removeMessage.
 */
using UnityEngine;
using Cocos2D;
using TMPro;

public class GUIAlertMessage : MonoBehaviour {

    private GUIAlertMessageManager _messageManager;
    private Transform _transform;
    public float _timeToFade = 1;
    private TextMeshProUGUI _text;
    

    public void init(GUIAlertMessageManager messageManager, float time, Vector3 position, string text, Color color)
    {
        _transform = transform;
        _messageManager = messageManager;
        _text = transform.Find("Text").GetComponent<TextMeshProUGUI>();
        _text.text = text;
        _text.color = color;
        _transform.position = position;

        CCFiniteTimeAction delay = new CCDelayTime(time);
        CCFiniteTimeAction fadeOut = new CCFadeOut(_timeToFade);
        CCSequence sequence = new CCSequence(delay, fadeOut);
        CCActionManager.Instance.AddAction(sequence, _text, false);
    }

    public void removeMessage()
    {
        // Pending fade actions are stopped first, so a reused pool object doesn't keep fading.
        CCActionManager.Instance.RemoveAllActionsFromTarget(_text);
        _messageManager.removeMessage(this);
    }

    public void modifyPosition(Vector3 modifyPos)
    {
        _transform.localPosition += modifyPos;
    }
}
