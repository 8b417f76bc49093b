/*
 * Tutorial arrow that bobs using Cocos2D actions. startAnimation shows the object and takes its
 * current position as home. It then repeats forever a move by _movementPosition followed by a move
 * back home, each lasting _animationDuration. finishAnimation removes every action on the
 * transform and hides the object; Start hides it at once.
 */
using UnityEngine;
using Cocos2D;

public class GUIArrow : MonoBehaviour
{
    public float _animationDuration;
    public Vector3 _movementPosition;

    private Transform _transform;
    private Vector3 _initialPos;
    private bool _isAnimating;
   
    private void Start()
    {
        init();
    }

    public virtual void init()
    {
        // setPosition writes through this reference, so Start must have run before it is used.
        _transform = transform;

        show(false);
    }

    public void show(bool show)
    {
        if (show)
        {
            startAnimation();
        }
        else
        {
            finishAnimation();
        }
    }

    public void startAnimation()
    {
        gameObject.SetActive(true);

        // Home is captured here, so set position, movement and time before starting.
        _initialPos = transform.position;
        CCMoveBy moveTo = new CCMoveBy(_animationDuration, _movementPosition);
        CCMoveTo moveToOriginalPos = new CCMoveTo(_animationDuration, _initialPos);

        CCSequence ccSequence = new CCSequence(moveTo, moveToOriginalPos);
        CCRepeatForever repeat = new CCRepeatForever(ccSequence);

        Singleton<CCActionManager>.Instance.AddAction(repeat, _transform, false);

        _isAnimating = true;
    }

    public void finishAnimation()
    {
        Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(_transform);
        gameObject.SetActive(false);
        _isAnimating = false;
    }

    public void setPosition(Vector3 position)
    {
        _transform.position = position;
    }

    public void setMovements(Vector3 movement)
    {
        _movementPosition = movement;
    }

    public void setTime(float time)
    {
        _animationDuration = time;
    }
    
    public bool isAnimated()
    {
        return _isAnimating;
    }
}
