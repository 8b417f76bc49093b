/*
 * A ResourceCounter variant that shows the player's level as a number and the progress within that
 * level as a radial fill. Awake resets the inherited slider's scale, drops the reference to it and
 * closes the extra-info panel. changeValues restarts from the last drawn XP and steps toward the
 * new value with repeated updateValue calls, or redraws at once when nothing changed. It also
 * pulses the level text. changeVarValue splits total XP into level and remainder and fills the
 * ring with their ratio.
 */
using UnityEngine;
using UnityEngine.UI;
using Cocos2D;

/// <summary>
/// Player experience.
/// </summary>
public class PlayerExpCircleCounter : ResourceCounter
{
    private Image _radialImage;
    private float _lastXPValue;
    /// <summary>
    /// The level last written to the text; the text is rewritten only when the level differs.
    /// </summary>
    private float _lastLevelValue;

    private PlayerExperienceAditionalInfo _aditionalInfo;

    protected override void Awake()
    {
        base.Awake();
        _sliderResourceGUI.transform.localScale = Vector3.one;
        // After this the inherited slider is no longer referenced here; the radial image stands in
        // for it.
        _sliderResourceGUI = null;

        _radialImage = transform.Find("bar").GetComponent<Image>();

        _aditionalInfo = transform.Find("AditionalInfo").GetComponent<PlayerExperienceAditionalInfo>();
        closeAditionalInfo();
    }

    protected override void changeVarValue()
    {
        int level;
        int remaining;
        // Total XP is split into a level and the XP already earned inside that level.
        PowerLevelExperienceModel.getLevelAndRemainingXP((int)_currentAmount, out level, out remaining);
        
        if (_lastLevelValue != level)
        {
            _currentResourceText.text = level.ToString();
            _lastLevelValue = level;
        }
        
        _maxAmount = PowerLevelExperienceModel.getMaxXP(level);
        // For example, 50 XP into a level needing 200 gives a fill of 0.25. An infinite result
        // from a zero maximum is set to 0 below.
        _tempFloat = remaining / _maxAmount;
        
        if (float.IsPositiveInfinity(_tempFloat) || float.IsNegativeInfinity(_tempFloat))
        {
            _tempFloat = 0;
        }

        if (_radialImage == null)
        {
            _radialImage = transform.Find("bar").GetComponent<Image>();
        }
        
        _radialImage.fillAmount = _tempFloat;

        // Remembered so the next change animates from the value on screen.
        _lastXPValue = _currentAmount;
    }

    protected override void changeValues(int currentValue, int maxValue)
    {
        base.changeValues(currentValue, maxValue);

        // Starts from the last drawn XP rather than the value the base call just set, so the ring
        // animates from where it was.
        _currentAmount = _lastXPValue;
        int level;
        int remaining;
        PowerLevelExperienceModel.getLevelAndRemainingXP((int)_currentAmount, out level, out remaining);
        _maxAmount = PowerLevelExperienceModel.getMaxXP(level);

        if (_destinyAmount != _currentAmount)
        {
            // The step per 0.05 s tick: for example, 100 XP to gain over a _timeToUpgrade of 1
            // gives 5 XP per tick.
            _step = (_destinyAmount - _currentAmount) / _timeToUpgrade;
            _step *= 0.05f;

            // Calls updateValue by name every 0.05 s, starting after 0.02 s.
            InvokeRepeating("updateValue", 0.02f, 0.05f);
        }
        else
        {
            changeVarValue();
        }

        //ANIMATION
        float time = 0.2f;
        // The level text grows to 1.5× in 0.1 s and shrinks back to 1 in 0.1 s. Removing earlier
        // actions first restarts the pulse cleanly on quick changes.
        CCFiniteTimeAction sc1 = new CCScaleTo(time * .5f, 1.5f);
        CCFiniteTimeAction sc2 = new CCScaleTo(time * .5f, 1);
        CCSequence sc = new CCSequence(sc1, sc2);
        Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(_currentResourceText.transform);
        Singleton<CCActionManager>.Instance.AddAction(sc, _currentResourceText.transform, false);
    }

    // Click-Methods

    public void clickInExp()
    {
        // Toggles the extra-info panel by whether it is currently active and enabled.
        if (_aditionalInfo.isActiveAndEnabled)
        {
            closeAditionalInfo();
        }
        else
        {
            openAditionalInfo();
        }
    }

    public void openAditionalInfo()
    {
        // Refreshes the panel's data before showing it.
        _aditionalInfo.updateData();
        _aditionalInfo.show(false);
    }

    public void closeAditionalInfo()
    {
        _aditionalInfo.hide();
    }
}
