/*
 * Applies fades, color changes, tints and blinks to every renderer in spRenderers, either
 * immediately or as Cocos2D actions added per renderer. blinkBy stores its sequence tag in
 * blinkTag, so a later animated fadeOut or fadeTo cancels the blink first and then resets the tag
 * to -1.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Cocos2D;
using UnityEngine.UI;

public class GenericSpriteRendererCtrl : MonoBehaviour
{
	public SpriteRenderer[] spRenderers;
	private int blinkTag = -1;
	
	public void remove (SpriteRenderer spRendered)
	{
		// Builds an array one shorter that skips the matching renderer: removing B from [A,B,C]
		// copies A, steps past B and copies C, giving [A,C].
		int n = spRenderers.Length - 1;
		SpriteRenderer[] newSpRenderers = new SpriteRenderer[n];

		int j = 0;
		int k = 0;
		while (n-- > 0) {
			if(spRenderers[j] ==  spRendered){
				j++;
			}

			newSpRenderers[k++] = spRenderers[j++];
		}

		spRenderers = newSpRenderers;
	}

	public void fadeIn (float sec)
	{
		// Zero or negative seconds change the renderers at once: fadeIn enables them and makes
		// them opaque, while fadeOut makes them transparent and disables them.
		if (sec <= 0) {
			for(int i = 0; i < spRenderers.Length; i++){
				spRenderers[i].enabled = true;
				CSSpriteRenderer.setOpaque(spRenderers[i]);
			}
		} else {
			for(int i = 0; i < spRenderers.Length; i++){
				CCActionManager.Instance.AddAction (new CCFadeIn (sec), spRenderers[i]);		
			}
		}
	}
	
	public void fadeOut (float sec)
	{
		if (sec <= 0) {
			for(int i = 0; i < spRenderers.Length; i++){
				CSSpriteRenderer.setTransparent(spRenderers[i]);
				spRenderers[i].enabled = false;
			}
		} else {
			for(int i = 0; i < spRenderers.Length; i++){
				if(blinkTag > 0){
					CCActionManager.Instance.RemoveActionByTag (blinkTag, spRenderers[i]);
				}
				CCActionManager.Instance.AddAction (new CCFadeOut (sec), spRenderers[i]);
			}

			if(blinkTag > 0)
				blinkTag = -1;
		}
	}

	public void fadeTo (float sec, float opacity)
	{
		if (sec <= 0) {
			for(int i = 0; i < spRenderers.Length; i++){
				CSSpriteRenderer.setAlpha(spRenderers[i], opacity);
				// An immediate fade to 0 also disables the renderer.
				if(opacity == 0)
					spRenderers[i].enabled = false;
			}
		} else {
			for(int i = 0; i < spRenderers.Length; i++){
				if(blinkTag > 0){
					CCActionManager.Instance.RemoveActionByTag (blinkTag, spRenderers[i]);
				}
				//if nothing to do, not re-enable renderer.
				if(opacity >= 0 && !spRenderers[i].enabled){
					spRenderers[i].enabled = true;
				}

				CCActionManager.Instance.AddAction (new CCFadeTo(sec, opacity), spRenderers[i]);
			}

			if(blinkTag > 0)
				blinkTag = -1;
		}
	}

	public void changeColor (Color color)
	{
		for (int i = 0; i < spRenderers.Length; i++) {
			CSSpriteRenderer.setColor (spRenderers[i], color);
		}
	}

	public void tintBy (float duration, float deltaRed, float deltaGreen, float deltaBlue, float deltaAlpha)
	{
		for (int i = 0; i < spRenderers.Length; i++) {
			CCActionManager.Instance.AddAction (new CCTintBy (duration, deltaRed, deltaGreen, deltaBlue, deltaAlpha), spRenderers[i]);
		}
	}
	
	public void tintBy (float duration, Color startColor, float deltaRed, float deltaGreen, float deltaBlue, float deltaAlpha)
	{
		for (int i = 0; i < spRenderers.Length; i++) {
			CSSpriteRenderer.setColor (spRenderers [i], startColor);
			CCActionManager.Instance.AddAction (new CCTintBy (duration, deltaRed, deltaGreen, deltaBlue, deltaAlpha), spRenderers[i]);
		}
	}

	public void tintBy (float duration, Color startColor, Color endColor)
	{
		for (int i = 0; i < spRenderers.Length; i++) {
			CSSpriteRenderer.setColor (spRenderers [i], startColor);
			// Each delta is end minus start per channel, so a red going from 0.2 to 1.0 is set to
			// 0.2 and then tinted by 0.8.
			CCActionManager.Instance.AddAction (new CCTintBy (duration, endColor.r - startColor.r, endColor.g - startColor.g, endColor.b - startColor.b, endColor.a - startColor.a), spRenderers[i]);
		}
	}

	public void blinkBy (float startDelay, float totalDuration, int nTimes, bool isVisible, float minAlpha, float maxAlpha)
	{
		// The blink is skipped entirely while the first renderer is still running any action.
		if (CCActionManager.Instance.NumberOfRunningActionsInTarget (spRenderers [0]) > 0)
			return;

		List<CCFiniteTimeAction> seq = new List<CCFiniteTimeAction>();
		// Each fade lasts totalDuration / nTimes and a blink is two fades, so 2 seconds over 4
		// blinks gives 0.5-second fades and 4 seconds of blinking after the delay.
		float time = totalDuration / nTimes;

		if (startDelay > 0) {
			seq.Add (new CCDelayTime (startDelay));
		}

		CCSequence sequence = null;

		while (nTimes-- > 0) {
			// A visible sprite fades out and back in; a hidden one fades in and then out.
			if (isVisible) {
				seq.Add (new CCFadeOut (time));
				seq.Add (new CCFadeIn (time));

				sequence = new CCSequence (new CCFadeOut (time), new CCFadeIn (time));
			} else {
				seq.Add (new CCFadeIn (time));
				seq.Add (new CCFadeOut (time));
			}
		}

		for (int i = 0; i < spRenderers.Length; i++) {
			// Every running action on the renderer, including earlier fades or tints, is cancelled
			// before the blink starts.
			CCActionManager.Instance.RemoveAllActionsFromTarget (spRenderers [i]);

			// Each renderer gets its own copy of the sequence rather than sharing one action
			// instance.
			sequence = new CCSequence (seq.ToArray ()).Copy () as CCSequence;

			CCActionManager.Instance.AddAction (sequence, spRenderers[i], false);
		}

		// blinkTag holds the tag of the copy made for the last renderer.
		blinkTag = sequence.Tag;
	}

	public void removeAllActions ()
	{
		for(int i = 0; i < spRenderers.Length; i++)
		{
			CCActionManager.Instance.RemoveAllActionsFromTarget (spRenderers[i]);
		}
	}
}
