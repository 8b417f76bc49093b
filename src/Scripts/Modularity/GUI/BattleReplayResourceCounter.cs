/*
 * A resource counter that shows the main player's stored amount plus the battle amount, capped at
 * the storage maximum, with an optional fill bar.
 */
using UnityEngine;

using TMPro;
using UnityEngine.UI;

public class BattleReplayResourceCounter : BattleResourceCounter
{
    Image _slider;
    private int _initialAmount;
    private int _maxValue;

    public override void init(BattleManager attackManager)
    {
        // Both values must be set before base.init, because base.init calls the overridden
        // updateText.
        _maxValue = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(_resource);
        _initialAmount = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(_resource);

        // The "Max." label and the "bar" image are optional children; without the bar, updateText
        // falls back to the raw battle amount.
        Transform maxValueTransform = transform.Find("MaxValue/Text");
        if (maxValueTransform != null)
        {
            maxValueTransform.GetComponent<TextMeshProUGUI>().text = "Max. " + _maxValue;
        }

        maxValueTransform = transform.Find("bar");
        if (maxValueTransform != null)
        {
            _slider = maxValueTransform.GetComponent<Image>();
        }

        base.init(attackManager);
    }
    protected override void updateText()
    {
        // With a maximum of 0 or less, nothing is written.
        if (_maxValue > 0)
        {
            if (_slider != null)
            {
                // Adds the battle amount to the starting stock and caps it at the maximum. With
                // 500 initial, 200 current and a max of 1000, it shows 700 and a fill of 0.7; with
                // 900 and 300, it caps at 1000 and a fill of 1.0.
                float initMinusCurr = Mathf.Min((_initialAmount + _curAmount), _maxValue);
                _textAmount.text = initMinusCurr.ToString();
                _slider.fillAmount = initMinusCurr / _maxValue;
            }
            else
            {
                _textAmount.text = string.Empty + _curAmount;
            }
        }                
    }
}
