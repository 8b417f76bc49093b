/*
 * Shows one resource of the main player as a fill bar, a current number and a max text. After the
 * battle-map scene loads, it registers with the player's resource manager and draws the current
 * values. Each change sets a new target; when the target differs from what is shown, the shown
 * value moves there in equal steps every 0.05 s through updateValue, and each step is redrawn by
 * changeVarValue. Subclasses override the change and draw steps.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResourceCounter : MonoBehaviour
{
    public EResource _resource;
    /// <summary>
    /// Seconds an animation takes; Awake raises it to at least 0.1 because the step is divided by
    /// it.
    /// </summary>
    public float _timeToUpgrade;
    /// <summary>
    /// When set, the max becomes int.MaxValue, so the bar stays near empty.
    /// </summary>
    public bool _enemyResourceCounter;
    protected Image _sliderResourceGUI;
    protected TextMeshProUGUI _currentResourceText;
    protected TextMeshProUGUI _maxResourceText;
    protected float _step;
    protected float _destinyAmount;
    protected float _currentAmount;
    protected float _maxAmount;
    protected float _tempFloat;
    public string _textBeforeMax = "Max. ";

    protected virtual void Awake()
    {
        _sliderResourceGUI = transform.Find("bar").GetComponent<Image>();
        _currentResourceText = transform.Find("Text/Text").GetComponent<TextMeshProUGUI>();
        _currentResourceText.text = "0";
        _maxResourceText = transform.Find("MaxValue/Text").GetComponent<TextMeshProUGUI>();
        _maxResourceText.text = "0";

        _timeToUpgrade = Mathf.Max(_timeToUpgrade, 0.1f);

        SceneManager.Instance.OnBattleMapSceneWasLoaded += sceneloaded;
    }

    protected virtual void sceneloaded()
    {
        ResourceManager playerResource = DataPersistent.Instance.getMainPlayer().getResourceM();
        playerResource.addListener(_resource, changeValues);

        // Draws once with the current values, so the view does not wait for the first change.
        changeValues(playerResource.getCurrentValue(_resource), playerResource.getMaxValue(_resource));
    }

    /// <summary>
    /// Moves one step, then stops once the target is reached or passed in the step's direction and
    /// snaps exactly to it.
    /// </summary>
    protected void updateValue()
    {
        _currentAmount += _step;
        changeVarValue();

        if (_step > 0)
        {
            if (_currentAmount >= _destinyAmount)
            {
                _currentAmount = _destinyAmount;
                CancelInvoke("updateValue");
                changeVarValue();
            }
        }
        else
        {
            if (_currentAmount <= _destinyAmount)
            {
                _currentAmount = _destinyAmount;
                CancelInvoke("updateValue");
                changeVarValue();
            }
        }
    }

    protected virtual void changeVarValue()
    {
        // A zero max gives infinity or NaN, which is drawn as an empty bar.
        _tempFloat = _currentAmount / _maxAmount;
        if (float.IsPositiveInfinity(_tempFloat) || float.IsNegativeInfinity(_tempFloat) || float.IsNaN(_tempFloat))
        {
            _tempFloat = 0f;
        }

        if (_sliderResourceGUI != null)
        {
            _sliderResourceGUI.fillAmount = _tempFloat;
        }

        _currentResourceText.text = _currentAmount.ToString("0.");
    }

    protected virtual void changeValues(int currentValue, int maxValue)
    {
        if (_enemyResourceCounter)
        {
            maxValue = int.MaxValue;
        }

        if (_maxAmount != maxValue)
        {
            _maxAmount = maxValue;
            if (_maxResourceText != null)
            {
                _maxResourceText.text = _textBeforeMax + _maxAmount.ToString("0.");
            }
        }

        // The animation starts from the number currently displayed, so an interrupted animation
        // resumes from where it was.
        _currentAmount = float.Parse(_currentResourceText.text);
        _destinyAmount = currentValue;

        // A non-positive max is replaced by a tiny value so the divisions stay finite.
        _maxAmount = _maxAmount > 0 ? _maxAmount : 0.00001f;

        float remainingXP = _currentAmount / _maxAmount;

        if (_sliderResourceGUI != null)
        {
            _sliderResourceGUI.fillAmount = remainingXP;
        }

        if (_destinyAmount != _currentAmount)
        {
            // From 0 to 100 with _timeToUpgrade 1: 100 / 1 * 0.05 = 5 per tick, so 20 ticks of
            // 0.05 s take about one second.
            _step = (_destinyAmount - _currentAmount) / _timeToUpgrade;
            _step *= 0.05f;
            InvokeRepeating("updateValue", 0.02f, 0.05f);
        }
    }

    protected virtual void OnDestroy()
    {
        // During reload or quit, the unsubscribing and listener removal are skipped.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }

        SceneManager.Instance.OnBattleMapSceneWasLoaded -= sceneloaded;

        CancelInvoke("updateValue");
        DataPersistent.Instance.getMainPlayer().getResourceM().removeListener(_resource, changeValues);
    }
}
