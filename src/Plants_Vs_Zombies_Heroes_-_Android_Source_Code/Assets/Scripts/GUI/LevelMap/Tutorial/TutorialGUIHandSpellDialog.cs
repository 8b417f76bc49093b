/*
 * Moves a UI hand Image from _firstPos toward _lastPos plus a scaled offset, fading in before the
 * move and out after it, and repeats. Motion comes from timer callbacks, not frame updates. moving
 * adds _steps seconds to an accumulator, lerps the object's position and reschedules itself every
 * _steps seconds until nearly done; fadeOut then schedules the next fadeIn. rz holds the id of the
 * one pending step, which finishAnimation unregisters.
 */
using UnityEngine;
using UnityEngine.UI;
using Cocos2D;

public class TutorialGUIHandSpellDialog : TutorialGUI
{
    //////////////////////////////////////////////////////////////////////////
    // EXPORT VARS
    //////////////////////////////////////////////////////////////////////////
    public float _delayStarFade;

    public float _timeFadding;
    public float _timeMoving;
    public float _delayRepetat;
    
    public Image _hand;
    public Vector3 _firstPos;
    public Vector3 _lastPos;
    public Vector3 _offsetLastPos;
    public float _steps;
    
    //////////////////////////////////////////////////////////////////////////
    // VARIABLES
    //////////////////////////////////////////////////////////////////////////
    private Vector3 _aux;
    private float _timeAux;
    private float _timeMovement;
    
    //////////////////////////////////////////////////////////////////////////
    // FUNCTIONS
    //////////////////////////////////////////////////////////////////////////
    public override void init()
    {
        base.init();
         // Scales the offset by the object's world x scale; each call multiplies it again, so init
         // is expected to run once.
         _offsetLastPos *=  transform.lossyScale.x;
    }

    public override void startAnimation()
    {
        transform.position = _firstPos;
        Color temp = _hand.color;
        temp = new Color(1, 1, 1, 0);
        _hand.color = temp;
        rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delayStarFade, new InvokeTimeFinish(fadeIn), _delayStarFade).id;
    }

    public void fadeIn()
    {
        transform.position = _firstPos;
        Color temp = _hand.color;
        temp = new Color(1, 1, 1, 0);
        _hand.color = temp;
        _hand.gameObject.SetActive(true);
        Singleton<CCActionManager>.Instance.AddAction(new CCFadeIn(_timeFadding), _hand, false);
        _aux = _firstPos;
        // Resetting the accumulator starts every cycle's lerp from t = 0.
        _timeAux = 0;
        rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeFadding, new InvokeTimeFinish(moving), _timeFadding).id;
    }

    public void moving()
    {
        _timeAux += _steps;
        // Example: _steps 0.05 and _timeMoving 1 give t = 0.05, 0.10 and so on, reaching the 0.98
        // cut-off on the 20th step.
        _timeMovement = _timeAux / _timeMoving;
        _aux = Vector3.Lerp(_firstPos, _lastPos + _offsetLastPos, _timeMovement);
        transform.position = _aux;
        // Any t of 0.98 or more ends the move; fadeOut then snaps to the exact end point, closing
        // the last small gap without another step.
        if (_timeMovement >= 0.98f)
        {
            fadeOut();
        }
        else
        {
            rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _steps, new InvokeTimeFinish(moving), _steps).id;
        }
    }

    public void fadeOut()
    {
        transform.position = _lastPos + _offsetLastPos;
        CancelInvoke("moving");
        Singleton<CCActionManager>.Instance.AddAction(new CCFadeOut(_timeFadding), _hand, false);
        // The next cycle starts once the fade-out ends plus _delayRepetat; for example, 0.3 + 1.0
        // gives 1.3 s.
        rz = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeFadding + _delayRepetat, new InvokeTimeFinish(fadeIn), _timeFadding + _delayRepetat).id;
    }

    public override void finishAnimation()
    {
        SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(rz);
    }

    public void setFirstPos(Vector3 pos)
    {
        // Read by fadeIn and by every moving step, so a change during a move shifts the path at
        // once.
        _firstPos = pos;
    }

    public void setLastPos(Vector3 pos)
    {
        _lastPos = pos;
    }
}
