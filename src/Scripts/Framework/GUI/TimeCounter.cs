// Battle HUD counter that shows the battle time in its text child.
using TMPro;
using UnityEngine;

public class TimeCounter : MonoBehaviour
{
    private TextMeshProUGUI _text;

    public void init()
    {
        _text = GetComponentInChildren<TextMeshProUGUI>();
        updateTime(0);
    }

    public void updateTime(int elapsedTime)
    {
        if (_text != null)
        {
            _text.text = TimeUtils.getTimeString(elapsedTime, false, 2);
        }
    }
}
