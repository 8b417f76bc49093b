/*
 * Stacks alert messages on screen. Start registers this manager with BothGUIManager. Each new
 * message pushes the existing ones up by _distance and takes a pooled object placed at this
 * manager's position. Removal returns objects to the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using Cocos2D;

public class GUIAlertMessageManager : MonoBehaviour {

    public int _maxMessages = 10;
    public float _timeToDisapear;
    public float _distance;
    BothGUIManager _bothGUIManager;
    List<GUIAlertMessage> _alertMessages;
    Vector3 _distBetweenMessages;
    Transform _transform; 

    void Start()
    {
        _bothGUIManager = BothGUIManager.Instance;
        _bothGUIManager.setAlertMessages(this);
        _transform = transform;
        _distBetweenMessages = Vector2.up * _distance;
        _alertMessages = new List<GUIAlertMessage>();
    }

    public void addMessage(string text, Color color)
    {
        moveAllTop();
        GUIAlertMessage messageText = PoolSystem.guiMessagesPrefabPool.newObject().GetComponent<GUIAlertMessage>();
        messageText.transform.SetParent(_transform);
        messageText.transform.localScale = Vector3.one;
        messageText.init(this, _timeToDisapear, transform.position, text, color);
        _alertMessages.Add(messageText);
        // With the default limit of 10, adding the tenth message removes the oldest, so at most
        // nine stay on screen.
        if (_alertMessages.Count >= _maxMessages)
        {
            _alertMessages[0].removeMessage();
        }

        // Red messages also play the Error Msg effect on the battle map.
        if(color == Color.red)
        {
            BattleMap.Instance.addEffectAndPlay("Error Msg", 0, 0, 0, 0, 0);
        }
    }

    public void moveAllTop()
    {
        for (int i = 0; i < _alertMessages.Count; i++)
        {
            _alertMessages[i].modifyPosition(_distBetweenMessages);
        }
    }

    public void removeMessage(GUIAlertMessage alertMessage)
    {
        _alertMessages.Remove(alertMessage);
        PoolSystem.guiMessagesPrefabPool.free(alertMessage.gameObject);
    }

    public void clearAllMessages()
    {
        // Iterates backward because removeMessage deletes entries from this same list.
        for (int i = _alertMessages.Count - 1; i >= 0; i--)
        {
            removeMessage(_alertMessages[i]);
        }
        _alertMessages.Clear();
    }
}
