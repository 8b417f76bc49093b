/*
 * A ScrollRect subclass that adds nothing to its base behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScroll : ScrollRect {
}
