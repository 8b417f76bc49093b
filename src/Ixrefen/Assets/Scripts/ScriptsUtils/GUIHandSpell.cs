/*
 * Drag-hand hint that loops fade in, slide and fade out, with each step scheduled as a
 * GlobalTimePlanner callback instead of running every frame. startAnimation shows the hand
 * transparent at _firstPos and schedules fadeIn after _delayStarFade. fadeIn starts a Cocos2D fade
 * and schedules moving, which advances and reschedules itself until near the end. fadeOut then
 * schedules fadeIn again after the fade plus _delayRepetat. _invokeId holds the latest scheduled
 * id, so finishAnimation can unregister the pending callback and hide everything.
 */
using UnityEngine;
using Cocos2D;
using UnityEngine.UI;

public class GUIHandSpell : MonoBehaviour
{
    public float _delayStarFade;
    public float _timeFadding;
    public float _timeMoving;
    public float _delayRepetat;

    public Image _hand;

    public Vector3 _firstPos;
    public Vector3 _lastPos;
    public Vector3 _offsetLastPos;

    public float _steps;

    private Vector3 _aux;
    private float _timeAux;
    private float _timeMovement;

    private int _invokeId;

    private bool _isAnimating;

    public void Start()
    {
        init();
    }

    public void init()
    {
        gameObject.SetActive(false);
        // Scales the end offset by the world x scale; each call to init multiplies it again.
        _offsetLastPos *= transform.lossyScale.x;
    }

    public void startAnimation()
    {
        _isAnimating = true;

        gameObject.SetActive(true);
        _hand.gameObject.SetActive(true);
        transform.position = _firstPos;
        Color aux = _hand.color;
        aux = new Color(1f, 1f, 1f, 0f);
        _hand.color = aux;

        _invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delayStarFade, new InvokeTimeFinish(new Battle(fadeIn)), _delayStarFade).id;
    }

    public void fadeIn()
    {
        transform.position = _firstPos;
        Color aux = _hand.color;
        aux = new Color(1f, 1f, 1f, 0f);
        _hand.color = aux;
        _hand.gameObject.SetActive(true);

        Singleton<CCActionManager>.Instance.AddAction(new CCFadeIn(_timeFadding), _hand, false);

        _aux = _firstPos;
        _timeAux = 0;

        _invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeFadding, new InvokeTimeFinish(new Battle(moving)), _timeFadding).id;
    }

    public void moving()
    {
        // Progress grows by _steps per call over _timeMoving. With 0.05 and 1, call 19 is at 0.95
        // and call 20 reaches 1.0, which passes the 0.98 threshold and goes to fadeOut.
        _timeAux += _steps;
        _timeMovement = _timeAux / _timeMoving;
        _aux = Vector3.Lerp(_firstPos, _lastPos + this._offsetLastPos, _timeMovement);
        transform.position = _aux;

        if (_timeMovement >= 0.98f)
        {
            fadeOut();
        }
        else
        {

            _invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _steps, new InvokeTimeFinish(new Battle(moving)), _steps).id;
        }
    }

    public void fadeOut()
    {
        // Snaps to the exact end, since the last move may stop short of it.
        transform.position = _lastPos + this._offsetLastPos;
        
        CancelInvoke("moving");
        Singleton<CCActionManager>.Instance.AddAction(new CCFadeOut(_timeFadding), _hand, false);
        _invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeFadding + _delayRepetat, new InvokeTimeFinish(new Battle(fadeIn)), _timeFadding + _delayRepetat).id;
    }

    public void finishAnimation()
    {
        SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
        gameObject.SetActive(false);
        _hand.gameObject.SetActive(false);
        _isAnimating = false;
    }

    public void setFirstPos(Vector3 pos)
    {
        _firstPos = pos;
    }

    public void setLastPos(Vector3 pos)
    {
        _lastPos = pos;
    }

    public bool isAnimating()
    {
        return _isAnimating;
    }
}
