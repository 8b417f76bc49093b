/*
 * Decides whether a touch belongs to the UI, so that the controller can keep it from reaching the
 * map. On press, each touch is checked through the custom GUIEventSystem when set, else Unity's
 * EventSystem, else a 2D raycast on the UI layer. An open popup claims the touch wherever it
 * lands. The result lives in _clickOnGui across the gesture: moves and the release are forwarded
 * to _eventSys when set, and the release resets the flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GarnoVik.Game;

public class TouchOnGUI : TouchDelegate
{
    private Ray _ray;
    private LayerMask _layerMaskGUI;
    private bool _clickOnGui = false;
    private GUIManager _guiManager = null;
    private GUIEventSystem _eventSys = null;

    public TouchOnGUI()
        : base()
    {

    }

    /// <summary>
    /// Unity message; isPointerOverGameObjectGUI relies on this mask being built.
    /// </summary>
    private void Start()
    {
        _layerMaskGUI = 1 << LayerMask.NameToLayer("UI");
    }


    public override void init()
    {
        base.init();
        _guiManager = GUIManager.Instance;
        
    }
    public override bool onTouchBegan(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        // Fetched again on every press, since init may have run before GUIManager existed.
        _guiManager = GUIManager.Instance;
        _clickOnGui = false;
        
        for (int i = 0; i < numberTouches; i++)
        {
            if (_eventSys != null)
            {
                if (_eventSys.onPressDown(touch[0].position))
                {
                    _clickOnGui = true;
                }
            }
            else if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject(touch[i].buttonId))
            {
                // It sets a selected game object only if we clicked someting which is in the UI or in the world, so there is the need to check the layer of the current selected object.
                if (EventSystem.current.currentSelectedGameObject != null)
                { 
                    if (EventSystem.current.currentSelectedGameObject.layer == LayerMask.NameToLayer("UI"))
                    {
                        _clickOnGui = true;
                    }
                    
                }
                else // If a game object is not selected, we are clicking in a empty area of the UI. It sets the current ui button as selected only if clicking in something not selecteable.
                {
                    
                    _clickOnGui = true;
                }
            }
            else if (isPointerOverGameObjectGUI(touch[i].position))
            {
                BothGUIManager.Instance.showMessage(":( " + touch[i].buttonId.ToString(), Color.white);
                _clickOnGui = true;
            }
            // While any popup is open, every press is consumed regardless of position.
            if (_guiManager != null && _guiManager.isSomePopUpOpen())
            {
                _clickOnGui = true;
            }
        }
        return _clickOnGui;
    }
    public override bool onTouchMoved(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        // A popup that opens mid-gesture claims the rest of the touch.
        if (!_clickOnGui && _guiManager != null && _guiManager.isSomePopUpOpen())
        {
            _clickOnGui = true;
        }
        if (_clickOnGui && _eventSys != null)
        {
            _eventSys.onPressMoving(touch[0].position);
        }
        return _clickOnGui;
    }
    public override bool onTouchReleased(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        if (_clickOnGui && _eventSys != null)
        {
            _eventSys.onPressUp(touch[0].position);
        }
        // Returns this gesture's result and clears the flag so that the next press starts fresh.
        bool returnValue = _clickOnGui;
        _clickOnGui = false;
        return returnValue;
    }




    /// <summary>
    /// Casts 20 units into the UI layer; the returned RaycastHit2D converts to true when a collider
    /// was hit. A hit on a Button also plays the button sound.
    /// </summary>
    private bool isPointerOverGameObjectGUI(Vector2 position)
    {
        Ray ray = UnityEngine.Camera.main.ScreenPointToRay(position);
        RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, 20f, _layerMaskGUI);
        if (hit.collider != null)
        {
            buttonForSound(hit.collider.gameObject);
        }
        return hit;
    }

    private void buttonForSound(GameObject obj)
    {
        if (obj != null)
        {
            Button but = obj.GetComponent<Button>();
            if (but != null)
            {
                BattleMap.Instance.addEffectAndPlay("GUIButtonEffect");
            }
        }
    }

    
}
