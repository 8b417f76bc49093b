/*
 * Base behaviour for dialogs that slide and fade in and out. show fades the CanvasGroup in while
 * moving the object up by _distanceMove into place. hide runs in two passes: the first starts the
 * fade-out and downward move and schedules itself, and the timed second pass deactivates the
 * object and undoes the offset. Keeping the planner id in _invokeId lets show cancel a pending
 * second pass.
 */
using Cocos2D;
using UnityEngine;
using UnityEngine.UI;

public class GUIElement : MonoBehaviour
{

    protected float _timeToShow = 0.2f;
    protected float _timeToHide = 0.2f;
    protected float _distanceMove = 40f;

    protected bool _hideCall;

    protected GUIManager _GUIManager;

    private int _invokeId;
    private bool _hiding;

    #region Static Properties
    public static int TEST = 0;
    #endregion




    /// <summary>
    /// Elements start inactive until show is called.
    /// </summary>
    protected virtual void Awake()
    {
        _GUIManager = GUIManager.Instance;
        gameObject.SetActive(false);
    }

    public virtual void show(bool addToPopUpOpen = true)
    {
        _hiding = false;
        SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        var canvasGroup = GetComponent<CanvasGroup>();
        CCActionManager.Instance.AddAction(new CCActionFadeInCanvasGroup(_timeToShow, 0f, 1f), canvasGroup);

        // Drops by _distanceMove first so the CCMoveBy below ends at the original position.
        transform.position += -Vector3.up * _distanceMove;

        CCActionManager.Instance.AddAction(new CCMoveBy(_timeToShow, Vector3.up * _distanceMove), transform);

        if (addToPopUpOpen)
        {
            if (GUIManager.Instance != null)
            {
                GUIManager.Instance.setSomePopUpOpen(true);
            }
        }
    }

    public virtual void hide(float time)
    {
        _hiding = true;
        _hideCall = true;
        // Setting _hideCall first makes the planner's later call to hide() take the teardown
        // branch.
        var planner = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), time, new InvokeTimeFinish(hide), time);
        _invokeId = planner.id;
    }

    public virtual void hide()
    {
        _hiding = true;
        if (!_hideCall)
        {
            var actionMan = CCActionManager.Instance;
            actionMan.AddAction(new CCActionFadeOutCanvasGroup(_timeToHide, 1f, 0f), GetComponent<CanvasGroup>());
            CCActionManager.Instance.AddAction(new CCMoveBy(_timeToHide, -Vector3.up * _distanceMove), transform);

            // Waits for the fade length plus a small margin, 0.2 + 0.035 = 0.235 s with the
            // defaults.
            hide(_timeToHide + 0.035f);
        }
        else
        {
            _hideCall = false;

            if (_GUIManager == null)
            {
                _GUIManager = GUIManager.Instance;
            }
            _GUIManager.checkSomePopUpOpen(this);

            gameObject.SetActive(false);
            _hiding = false;
            // Undoes the downward move of the hide animation so the next show starts from the same
            // place.
            transform.position += Vector3.up * _distanceMove;
        }
    }

    public bool isHiding()
    {
        return _hiding;
    }

    public virtual bool isVisible()
    {
        return gameObject.activeSelf;
    }
}
