// Game class (camera): the "Limits" object's corners the camera may not scroll past.
using UnityEngine;

public class CamLimit : MonoBehaviour
{
    public Vector2 _limitBotLeft;
    public Vector2 _limitTopRight;

    public Vector3 getMapCenter()
    {
        Vector2 center = (_limitBotLeft + _limitTopRight) * 0.5f;
        return new Vector3(center.x, center.y, 0f);
    }
}
