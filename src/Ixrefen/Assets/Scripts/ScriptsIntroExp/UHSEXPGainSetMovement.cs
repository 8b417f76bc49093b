/*
 * State that moves the image along a Bezier curve to the machine's final point while fading its
 * SpriteRenderer out. _time starts at 1 second and counts down in update. On each entry the target
 * is recomputed, a fade over twice the remaining time starts, and the curve is rebuilt over the
 * remaining time, never under 0.1 seconds. finish removes these actions and clears the fade flag,
 * so re-entry through the camera loop restarts both.
 */
using UnityEngine;
using Cocos2D;

public class UHSEXPGainSetMovement : UserHelperState
{
    private float _time = 1;

    private Vector3 _expWorldPos;
    private Transform _graphicTransform;
    private bool _fadeOutSetted;
    private CCAction _curveAction;

	public UHSEXPGainSetMovement(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override void init()
    {
        if (_graphicTransform == null)
        {
            _graphicTransform = (_stateMachine as UHEXPGain).getImage();
        }

        _expWorldPos = (_stateMachine as UHEXPGain).calculateFinalPoint();
        
        if (!_fadeOutSetted)
        {
            SpriteRenderer spriteRenderer = _graphicTransform.GetComponent<SpriteRenderer>();

            CCAction fadeOut = new CCFadeOut((_time * 2));
            Singleton<CCActionManager>.Instance.AddAction(fadeOut, spriteRenderer, false);

            _fadeOutSetted = true;
        }

        createCurve();
	}

    public override void update(float time)
    {
        _time -= time;
        
        base.update(time);
    }

    public override void finish()
    {
        Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(_graphicTransform.GetComponent<SpriteRenderer>());
        _fadeOutSetted = false;
        Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(_graphicTransform);
    }

    private void createCurve()
    {
        // After 0.95 seconds, for example, the remaining 0.05 becomes 0.1.
        _time = Mathf.Max(0.1f, _time);

        Singleton<CCActionManager>.Instance.RemoveAction(_curveAction);

        CCBezierConfig config = new CCBezierConfig();
        config.EndPosition = _expWorldPos;

        Vector2 direction = (Vector2)(_expWorldPos - _graphicTransform.position);

        Vector2 midPoint = (Vector2)((_expWorldPos + _graphicTransform.position) * 0.5f);

        // (k, k, k) turned 180 degrees about Y is (-k, k, -k), so for a 10-unit path k = 2 and the
        // first control point is the midpoint shifted by (2, -2).
        direction = Quaternion.Euler(0, 180, 0) * (Vector3.one * direction.magnitude * 0.2f);

        midPoint -= direction;

        config.ControlPoint1 = midPoint;
        config.ControlPoint2 = _expWorldPos;

        _curveAction = new CCBezierTo(_time, config);
        Singleton<CCActionManager>.Instance.AddAction(_curveAction, _graphicTransform, false);
    }



}
