/*
 * Routes an entity's customization events to sprite controllers registered under state names. Each
 * handler looks up the controller for the event's state string and forwards the fade, color, tint,
 * blink or action removal. Controllers must be registered before the entity raises events for
 * them.
 */
using UnityEngine;
using System.Collections;
using System;
using TMPro;
using System.Collections.Generic;

public class CustomizationSystem
{
	private IDictionary<String, GenericSpriteRendererCtrl> genSpRenCtrlDic;
	
	public CustomizationSystem(BattleMapGameEntity entity){
		genSpRenCtrlDic = new Dictionary<String, GenericSpriteRendererCtrl>();
		addListener(entity);
	}
	
	public void addGenericSpriteRendererCtrl(string name, GenericSpriteRendererCtrl genSpRenCtrl){
		// Dictionary.Add throws on a duplicate name, so each state name can be registered only
		// once.
		genSpRenCtrlDic.Add(name, genSpRenCtrl);
	}
	
	private void addListener(BattleMapGameEntity entity){
		entity.OnCustomizationChanged += handleOnCustomizationChanged;
		entity.OnCustomizationColorChanged += handleOnCustomizationColorChanged;
		entity.OnCustomizationTintByColor += handleOnCustomizationTintByColor;
		entity.OnCustomizationBlinkBy += handleOnCustomizationBlinkBy;
		entity.OnRemoveAllActions += handleOnRemoveAllActionsOfTarget;
	}
	
	private void handleOnCustomizationChanged (string stateStr, bool fadeIn){
		if(fadeIn){
			// Zero seconds makes the fade immediate. An unregistered state name throws
			// KeyNotFoundException here and in the other indexer lookups.
			genSpRenCtrlDic[stateStr].fadeIn(0);
		}else{
			genSpRenCtrlDic[stateStr].fadeOut(0);
		}
	}
	
	private void handleOnCustomizationColorChanged (string stateStr, Color color){
		genSpRenCtrlDic[stateStr].changeColor(color);
	}
	
	private void handleOnCustomizationTintByColor (string stateStr, float sec, Color startColor, Color endColor){
		genSpRenCtrlDic[stateStr].tintBy(sec, startColor, endColor);
	}
	
	private void handleOnCustomizationBlinkBy (string stateStr, float startDelay, float blinkTime, int nTimes, bool isVisible, float minAlpha, float maxAlpha){
		genSpRenCtrlDic[stateStr].blinkBy(startDelay, blinkTime, nTimes, isVisible, minAlpha, maxAlpha);		
	}
	
	private void handleOnRemoveAllActionsOfTarget (string stateStr){
		GenericSpriteRendererCtrl genCtrl;
		
		// Only this handler tolerates unknown names, doing nothing for them.
		if(genSpRenCtrlDic.TryGetValue(stateStr, out genCtrl)){
			genCtrl.removeAllActions();			
		}
	}
}
