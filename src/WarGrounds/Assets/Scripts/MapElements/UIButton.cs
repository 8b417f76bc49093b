/*
 * A Button that ignores a click while any UIButton is held down or within 0.1 seconds of the last
 * accepted click. Unless disabled, each click also plays a named effect on the battle map and a
 * quick shrink-and-restore animation.
 */
using UnityEngine;
using Cocos2D;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButton : Button{
	
	private const float CANCEL_DOUBLE_CLICK_TIMER = 0.1f;
	
	private int _isInOverlay = 0;
	/// <summary>
	/// Static, so the 0.1 second lockout is shared by every UIButton rather than kept per button.
	/// </summary>
	private static double doubleClickTimer = 0;
	private static bool _buttonDownCount = false;
	public bool _addEffect = true;
	public string _effect = "GUIButtonEffect";
	
	public override void OnPointerClick(PointerEventData eventData) {
		// Example: a click accepted at 5.00 s sets the timer to 5.10 s, so a click on any UIButton
		// before then is dropped.
		if(!_buttonDownCount && SingletonEntity<GlobalTimePlanner>.Instance.isComplete(doubleClickTimer)) {
			base.OnPointerClick(eventData);
			double nowSec = (SingletonEntity<GlobalTimePlanner>.Instance != null) ? SingletonEntity<GlobalTimePlanner>.Instance.nowSec() : 0;
			doubleClickTimer = nowSec + CANCEL_DOUBLE_CLICK_TIMER; 
		}
	}
	
	public override void OnPointerDown(PointerEventData eventData) {
		base.OnPointerDown(eventData);
		_buttonDownCount = true;
	}
	
	public override void OnPointerUp(PointerEventData eventData) {
		base.OnPointerUp(eventData);
		_buttonDownCount = false;
	}
	
	protected override void Awake() {
		base.Awake ();
		if(_addEffect) onClick.AddListener (()=> {
			executeEffect();
		});
	}
	
	public void executeEffect() {
		Singleton<BattleMap>.Instance.addEffectAndPlay(_effect, 0f, 0f, 0f, 0f, 0f);
		
		if(this != null) {
		// Scales to 0.9 over 0.05 s and back to 1 over another 0.05 s, a 0.1 s press effect.
		var downAction = new CCScaleTo(0.05f, 0.9f);
		var backAction = new CCScaleTo(0.05f, 1f);
		
		CCSequence sequence = new CCSequence(downAction, backAction);
		
		Singleton<CCActionManager>.Instance.AddAction(sequence, this.transform, false);
		}
	}
	
	public bool isInOverlay() {
		return _isInOverlay == 1;
	}
}
