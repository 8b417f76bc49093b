/*
 * A resource counter that hides its own GameObject while the resource's max is zero or less, and
 * shows it again once the max is positive.
 */
using TMPro;
using UnityEngine;

public class StoneResourceCounter : ResourceCounter
{
    protected override void sceneloaded()
    {
        base.sceneloaded();
    }

    protected override void changeValues(int currentValue, int maxValue)
    {
        base.changeValues(currentValue, maxValue);

        if (maxValue <= 0)
        {
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }
    }

}
