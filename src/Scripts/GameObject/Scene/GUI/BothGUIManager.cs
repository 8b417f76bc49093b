/*
 * A singleton that routes GUI requests to components registered with it: an alert-message manager,
 * a confirmation dialog and a list of named GUI elements, plus three objects assigned in the
 * inspector. Awake creates the element list and sets up the alert-message pool from the inspector
 * prefab. It also subscribes to both map and battle-map scene loading, so alerts are cleared on
 * each transition. Message calls do nothing until an alert manager has registered itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class BothGUIManager : Singleton<BothGUIManager>
{
    [Header("Event System")]
    public GUIEventSystem _eventSystem;
    [Header("Others")]
    public Transform _poolGUIContainer;
    public GameObject _prefabAlertMessages;
    private GUIAlertMessageManager _alertMessages;
    private List<GUIElement> _otherGui;
    GUIConfirmationDialog _confirDialog;

    [Header("Adicional elements")]
    public GameObject _arrowScreen;
    public GameObject _arrowWorld;
    public GameObject _handSpell;

    public enum GUIElements
    {
        GUIArrowScreen, GUIArrowWorld, HandSpell
    }

    void Awake()
    {
        _otherGui = new List<GUIElement>();
        // Set up in Awake so the pool already exists when alert messages request objects from it.
        initGUIPools();

        SceneManager.Instance.OnMapSceneStartLoading += HandleOnMapSceneStartLoading;
        SceneManager.Instance.OnBattleMapSceneStartLoading += HandleOnMapSceneStartLoading;
    }

    void HandleOnMapSceneStartLoading (IScene oldScene, IScene newScene)
    {
        clearAllMsgs();
    }

    void initGUIPools()
    {
        PoolSystem.initGUIMessagesPrefabPool(_prefabAlertMessages, _poolGUIContainer);
    }

    public void showMessage(string text, Color color)
    {
        if (_alertMessages != null)
        {
            _alertMessages.addMessage(text, color);
        }

    }

    /// <summary>
    /// replaceLbs is read as alternating keys and values. For example, ("{a}","5","{b}","7")
    /// becomes two pairs, which the text lookup uses for substitution.
    /// </summary>
    public void showMessage(TID tidText, Color color, params string[] replaceLbs)
    {
        if (_alertMessages != null)
        {
            KeyValuePair<string, string>[] keyValuePairs = new KeyValuePair<string, string>[0];
            
            if(replaceLbs.Length > 0)
            {
                keyValuePairs = new KeyValuePair<string, string>[replaceLbs.Length / 2];
                for (int i = 0; i < replaceLbs.Length; i += 2)
                {
                    keyValuePairs[i / 2] = new KeyValuePair<string, string>(replaceLbs[i], replaceLbs[i + 1]);
                }
            }

            string text = TextModel.findByNameAndReplaceLbs(tidText, keyValuePairs);
            _alertMessages.addMessage(text, color);
        }

    }

    public void showConfirmationDialog(GUIConfirmationDialogInfo data)
    {
        if (_confirDialog != null)
        {
            _confirDialog.open(data);
        }
        else
        {
            Debug.Log("confirmation dialog disable");
        }
    }

    /// <summary>
    /// Acts on the first element whose GameObject name matches; if nothing matches, nothing
    /// happens.
    /// </summary>
    public void showOtherGUIByName(string name, bool show = true)
    {
        for (int i = 0; i < _otherGui.Count; i++)
        {
            if (_otherGui[i].name == name)
            {
                if (show)
                {
                    _otherGui[i].show(true);
                }
                else
                {
                    _otherGui[i].hide();
                }
                return;
            }
        }
    }

    public GameObject getOtherGUIByName(GUIElements element)
    {
        // The three enum values map to inspector fields. Any other value falls back to a name
        // lookup using the enum value's text.
        switch(element)
        {
            case GUIElements.GUIArrowScreen:
                return _arrowScreen;
            case GUIElements.GUIArrowWorld:
                return _arrowWorld;
            case GUIElements.HandSpell:
                return _handSpell;
        }
        GUIElement el = getOtherGUIByName(element.ToString());

        if (el == null)
        {            
            return null;
        }

        return el.gameObject;
    }

    public GUIElement getOtherGUIByName(string name)
    {
        for (int i = 0; i < _otherGui.Count; i++)
        {
            if (_otherGui[i].name == name)
            {
                return _otherGui[i];
            }
        }
        return null;
    }

    public void setAlertMessages(GUIAlertMessageManager alertMessages)
    {
        _alertMessages = alertMessages;
    }

    void clearAllMsgs()
    {
        _alertMessages.clearAllMessages();
    }

    public GUIConfirmationDialog getConfirmationDialog()
    {
        return _confirDialog;
    }

    public void setConfirmationDialog(GUIConfirmationDialog confirDialog)
    {        
        _confirDialog = confirDialog;
    }

    public void addGUIElement(GUIElement element)
    {
        _otherGui.Add(element);
    }

    public GUIEventSystem getEventSystem()
    {
        return _eventSystem;
    }

    void OnDestroy()
    {
        // Unsubscribing is skipped during a reload or an application quit. Otherwise both handlers
        // are detached so scene events no longer call into this destroyed object.
        if(GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }

        SceneManager sm = SceneManager.Instance;
        sm.OnMapSceneStartLoading -= HandleOnMapSceneStartLoading;
        sm.OnBattleMapSceneStartLoading -= HandleOnMapSceneStartLoading;
    }


}
