// The Cocos2D actions that show a selected building or map node: a hop, a pulse and an endless light/dark blink.
using UnityEngine;
using Cocos2D;

public static class ActionAnimLibrary
{
    private const float HOP_TIME = 0.1f;
    private const float HOP_HEIGHT = 0.1f;
    private const float PULSE_TIME = 0.1f;
    private const float PULSE_SCALE = 1.1f;
    private const float BLINK_TIME = 0.5f;
    private const float BLINK_DARKEN = 0.3f;

    // Up and back down to where it started.
    public static CCSequence selectUpDownAction()
    {
        return new CCSequence(
            new CCMoveBy(HOP_TIME, Vector2.up * HOP_HEIGHT),
            new CCMoveBy(HOP_TIME, Vector2.down * HOP_HEIGHT));
    }

    // Darker and back to the starting colour, for ever.
    public static CCRepeatForever selectLightDarkAction()
    {
        return new CCRepeatForever(new CCSequence(
            new CCTintBy(BLINK_TIME, -BLINK_DARKEN, -BLINK_DARKEN, -BLINK_DARKEN, 0f),
            new CCTintBy(BLINK_TIME, BLINK_DARKEN, BLINK_DARKEN, BLINK_DARKEN, 0f)));
    }

    // A little bigger and back to the starting scale.
    public static CCSequence selectScaleUpDownAction()
    {
        return new CCSequence(
            new CCScaleBy(PULSE_TIME, PULSE_SCALE),
            new CCScaleBy(PULSE_TIME, 1f / PULSE_SCALE));
    }
}
