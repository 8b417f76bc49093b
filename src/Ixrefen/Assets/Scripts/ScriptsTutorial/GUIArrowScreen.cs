/*
 * GUIArrow variant whose init only runs GUIArrow's init.
 */
using UnityEngine;

public class GUIArrowScreen : GUIArrow
{
    public override void init()
    {
        base.init();
    }
}
