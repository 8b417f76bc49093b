/*
 * Enables or disables the renderers, canvases and UI behaviours of a transform and all its
 * descendants, handling children before their parent. An instance remembers, by instance ID, which
 * components were already disabled when it hid them, so showing again leaves those off. The static
 * setVisibleRecursive sets every flag and keeps no memory.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class SwapVisibilityHelper
{
	/// <summary>
	/// Holds the instance IDs of components found already disabled during the latest hide; the byte
	/// values are unused.
	/// </summary>
	private IDictionary<int, byte> nonVisibleMem;
	private bool visible;
	
	public SwapVisibilityHelper(bool startVisible) {
		this.nonVisibleMem = new Dictionary<int, byte>();
		this.visible = startVisible;
	}
	
	public void setVisible(Transform target, bool visible) {
		// Repeated calls with the same state do nothing. Without this, a second hide would clear
		// the memory and then record every component as already disabled, and the next show would
		// enable none.
		if (this.visible == visible) {
			return;
		}
		if (!visible) {
			nonVisibleMem.Clear();
		}
		this.visible = visible;
		setVisibleRecurisveMemorizing(target, visible);
	}
	
	private void setVisibleRecurisveMemorizing(Transform target, bool visible) {
		for (int i = 0; i < target.childCount; i++) {
			setVisibleRecurisveMemorizing(target.GetChild(i), visible);
		}
		setTargetVisibleMemorizing(target, visible);
	}
	
	private void setTargetVisibleMemorizing(Transform target, bool visible) {
		// A SpriteRenderer goes to the Renderer overload and a Canvas to the Behaviour one; a
		// missing component arrives as null and is skipped.
		var sp = target.GetComponent<SpriteRenderer>();
		enableDisableMemorizingBehavior(sp, visible);
		var c = target.GetComponent<Canvas>();
		enableDisableMemorizingBehavior(c, visible);
		UIBehaviour[] behaviors = target.GetComponents<UIBehaviour>();
		foreach (var behavior in behaviors) {
			enableDisableMemorizingBehavior(behavior, visible);
		}
	}
	
	private void enableDisableMemorizingBehavior(Behaviour behavior, bool visible) {
		if (behavior == null) {
			return;
		}
		if (visible) {
			if (nonVisibleMem.ContainsKey(behavior.GetInstanceID())) {
				return;
			}
			behavior.enabled = true;
		}
		else {
			if (behavior.enabled) {
				behavior.enabled = false;
			}
			else {
				nonVisibleMem.Add(behavior.GetInstanceID(), 0);
			}
		}
	}
	
	private void enableDisableMemorizingBehavior(Renderer renderer, bool visible) {
		if (renderer == null) {
			return;
		}
		if (visible) {
			if (nonVisibleMem.ContainsKey(renderer.GetInstanceID())) {
				return;
			}
			renderer.enabled = true;
		}
		else {
			if (renderer.enabled) {
				renderer.enabled = false;
			}
			else {
				nonVisibleMem.Add(renderer.GetInstanceID(), 0);
			}
		}
	}

	public static void setVisibleRecursive(Transform target, bool visible) {
		if (target == null) {
			return;
		}
		for (int i = 0; i < target.childCount; i++) {
			setVisibleRecursive(target.GetChild(i), visible);
		}
		setTargetVisible(target, visible);
	}

	private static void setTargetVisible(Transform target, bool visible) {
		var sp = target.GetComponent<SpriteRenderer>();
		if (sp != null) {
			// When the object has a SpriteRenderer, its Canvas and UI behaviours are left
			// untouched.
			sp.enabled = visible;
		}
		else {
			var c = target.GetComponent<Canvas>();
			if (c != null) {
				c.enabled = visible;
			}
			UIBehaviour[] behaviors = target.GetComponents<UIBehaviour>();
			foreach (var behavior in behaviors) {
				// ContentSizeFitter components keep their current enabled state.
				if (behavior is ContentSizeFitter) {
					continue;
				}
				behavior.enabled = visible;
			}
		}
	}
}
