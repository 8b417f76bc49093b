/*
 * Runs two fades over fixed 0.1-second frames. A GUIFade takes an Image's alpha down over one
 * second. A Cocos2D action fades a CanvasGroup out in half a second, and its Reverse brings it
 * back.
 */
using Cocos2D;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// A screen fade, as the loading clouds and the dialogs run it, over frames of the player loop.
public class FadeTests
{
    [Fact]
    public void GUIFadeOutTakesTheImageFromOpaqueToClearOverItsTime()
    {
        Host.Reset();
        var go = new GameObject("Fade");
        go.AddComponent<Image>();
        var fade = go.AddComponent<GUIFade>();
        fade.startFading(1f, GUIFade.FADE.FADE_OUT);

        // Five frames are 0.5 s of the 1 s fade, so alpha sits near half.
        Host.RunFrames(5, 0.1f);
        Assert.InRange(fade._image.color.a, 0.45f, 0.55f);
        // Six more frames make 1.1 s, past the end, so alpha is zero to three decimals.
        Host.RunFrames(6, 0.1f);
        Assert.Equal(0f, fade._image.color.a, 3);
    }

    [Fact]
    public void CanvasGroupFadeOutThenItsReverseFadesBackIn()
    {
        Host.Reset();
        var group = new GameObject("Dialog").AddComponent<CanvasGroup>();
        var fadeOut = new CCActionFadeOutCanvasGroup(0.5f, 1, 0);
        CCActionManager.Get.AddAction(fadeOut, group);

        // Ten frames are a full second, twice the action's 0.5 s, so the group has ended fully
        // clear.
        Host.RunFrames(10, 0.1f);
        Assert.Equal(0f, group.alpha, 3);

        // The reversed action runs on the same group and, after another second, leaves it opaque.
        CCActionManager.Get.AddAction(fadeOut.Reverse(), group);
        Host.RunFrames(10, 0.1f);
        Assert.Equal(1f, group.alpha, 3);
    }
}
