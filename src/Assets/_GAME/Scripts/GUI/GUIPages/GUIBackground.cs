/*
 * Registers itself with BothGUIManager on Awake. When _hideCall is not set, hide first sets
 * _timeToHide to 0.5.
 */
using GarnoVik;
using UnityEngine;

public class GUIBackground : GUIElement
{
    protected override void Awake()
    {
        base.Awake();
        BothGUIManager.Instance.addGUIElement(this);
    }

    public override void hide()
    {
        if(!_hideCall)
        {
            _timeToHide = 0.5f;
        }
        base.hide();
    }
}
