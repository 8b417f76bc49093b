/*
 * Health bar that scales a fill transform by the hp percentage and tracks visibility in fadeState:
 * 0 fresh, 2 fading out, 3 shown, 4 hidden. Full health starts a delayed fade, lower health shows
 * the bar at once, and hiding during a fade cancels the pending actions.
 */
using UnityEngine;
using UnityEngine.UI;
using Cocos2D;

public class HPBar : MonoBehaviour
{
	public Transform hitPointsTrans;
	
	//image that comprises de hp
	public Image[] images = new Image[3];
	
	//state of the automation
	private byte fadeState = 0;//0:empty, 2:fadeOut, 3:idle, 4:hidden
	
	//value of hp
	private int value;
	
	private void Awake ()
	{
		// With the component and GUI layout disabled, Unity runs no per-frame callbacks for it.
		this.enabled = this.useGUILayout = false;
	}

	public void setValue (int value)
	{
		if (value < 0)
			value = 0;

		this.value = value;
		// The value is a percentage, so 50 halves the x scale. Negatives clamp to 0, but values
		// above 100 are not clamped.
		hitPointsTrans.localScale = new Vector3 (value/100.0f, hitPointsTrans.localScale.y, 1);
	}

	public void reset ()
	{
		setValue (100);
		hide ();  
	}
	
	public void show ()
	{
		// At exactly 100 the bar fades out instead of showing.
		if (value == 100) {
			fadeOut();
		}
		else {
			
			if (fadeState == 0 || fadeState == 4) {
				showNow();
				fadeState = 3;
			}
			
			if (fadeState == 2) {
				for (int i = 0; i < images.Length; i++) {
					CCActionManager.Instance.RemoveAllActionsFromTarget (images [i]);
				}
				
				CCActionManager.Instance.RemoveAllActionsFromTarget (hitPointsTrans);
				showNow();
				
				fadeState = 3;
			}
		}
	}

	//just show without any animation
	private void showNow ()
	{
		for (int i = 0; i < images.Length; i++) {
			images [i].enabled = true;
			Color color = images[i].color;
			color.a = 1.0f;
			images[i].color = color;
		}
	}
	
	//hide without any animation
	private void hideNow ()
	{
		for (int i = 0; i < images.Length; i++) {
			images [i].enabled = false;
		}
	}
	
	//fadeOut with fadeState
	private void fadeOut ()
	{
		fadeState = 2;
		// The images wait 1 second and then fade over 2. The callback on hitPointsTrans, after 3
		// seconds, marks the bar hidden with state 4.
		CCCallFunc callFunc = new CCCallFunc (fadeOutComplete);
		CCSequence seq = new CCSequence (new CCDelayTime (3), callFunc);
		CCActionManager.Instance.AddAction (seq, hitPointsTrans);
		
		for (int i = 0; i < images.Length; i++) {
			CCSequence seq2 = new CCSequence (new CCDelayTime (1), new CCFadeOut ( 2));
			CCActionManager.Instance.AddAction (seq2, images [i]);
		}
	}
	
	//control variable for fadeOut
	private void fadeOutComplete ()
	{
		fadeState = 4;
	}
	
	public void hide ()
	{
		switch (fadeState) {
		case 0 :
			hideNow();
			fadeState = 4;
			break;
		case 2:
			for (int i = 0; i < images.Length; i++) {
				CCActionManager.Instance.RemoveAllActionsFromTarget (images [i]);
			}
			
			hideNow();
			fadeState = 4;
			
			CCActionManager.Instance.RemoveAllActionsFromTarget (hitPointsTrans);
			break;
		case 4:
			hideNow();
			break;
		// A shown bar is hidden at once but keeps state 3, so a later show does not re-enable it
		// until the state changes.
		case 3:
			hideNow();
			break;
		}
	}
	
	public void finalize ()
	{
		hide ();
		fadeState = 0;
	}
}
