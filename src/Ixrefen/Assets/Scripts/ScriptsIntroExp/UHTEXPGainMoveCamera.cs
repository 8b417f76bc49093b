/*
 * Fires and records the position whenever the main camera's x or y differs from the last recorded
 * one. The record starts at zero, so the first check fires unless the camera sits at x = 0, y = 0.
 */
using UnityEngine;

public class UHTEXPGainMoveCamera : UserHelperTransition
{
    private Vector3 _lastCameraPos;
    private Transform _cameraTransform;

    public UHTEXPGainMoveCamera(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool checkChangeState()
    {
        if (_cameraTransform == null)
        {
            _cameraTransform = Camera.main.transform;
        }
        
        if (_cameraTransform.position.x != _lastCameraPos.x || _cameraTransform.position.y != _lastCameraPos.y)
        {
            _lastCameraPos = _cameraTransform.position;
            return true;
        }

        return false;
    }
}
