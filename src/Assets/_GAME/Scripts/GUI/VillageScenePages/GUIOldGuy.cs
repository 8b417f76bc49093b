/*
 * On Awake, sets _distanceMove to 200 and registers itself with BothGUIManager.
 */
using GarnoVik;
using UnityEngine;
using TMPro;
using Cocos2D;

public class GUIOldGuy : GUIElement
{
    protected override void Awake()
    {
        base.Awake();
        _distanceMove = 200f;
        BothGUIManager.Instance.addGUIElement(this);
    }
}
