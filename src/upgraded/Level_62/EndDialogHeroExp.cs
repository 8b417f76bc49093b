/*
 * Animates the hero experience bar on the end-of-battle dialog. init caches the child widgets, and
 * updateData loads fixed starting values and starts the animation. Update then adds the gained
 * experience over _totalTime seconds, wrapping the bar and calling levelUp each time the current
 * cap is reached.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class EndDialogHeroExp : MonoBehaviour
{
	private bool _movingBar;
	private bool _levelUp;
	private Transform _levelUpText;
	private TextMeshProUGUI _expText;
	private Transform _bar;
	private float _totalTime;
	private float _currentTime;
    private float _acumExp;
    private float _curExp;
    private int _maxExpCurLevel;
    private float _expGet;

    public void init()
	{
		_levelUpText = transform.Find("ExperienceCounter/LevelUpText");
		_levelUpText.gameObject.SetActive(false);
		_expText = transform.Find("ExperienceCounter/Text").GetComponent<TextMeshProUGUI>();
        _bar = transform.Find("ExperienceCounter/bar");
	}

	public void updateData(int hero, BattleInfo battleInfo)
	{
        Sprite heroIcon = Resources.Load<Sprite>("gui/units/HeroIcon");
        transform.Find("ExperienceCounter/HeroImage").GetComponent<Image>().sprite = heroIcon;
        transform.Find("ExperienceCounter/HeroImage/Text").GetComponent<TextMeshProUGUI>().text = "Lvl " + 1;

        _maxExpCurLevel = 200;
        _curExp = 10f;
		_expGet = 1000f;
		_acumExp = 0f;
		CSTransform.setScale(_bar, _acumExp/_maxExpCurLevel, 1);
        _totalTime = 1;
		_currentTime = 0;
		_movingBar = true;

		transform.Find ("ExpAmount").GetComponent<TextMeshProUGUI>().text = "+" + _expGet + " exp";
	}
    
	public void levelUp()
	{
        _maxExpCurLevel = _maxExpCurLevel * 2;
        _levelUpText.gameObject.SetActive(true);
	}

	void Update()
	{
		if (!_movingBar) {
			return;
		}
		_currentTime += Time.deltaTime;
		if(_currentTime >= _totalTime)
		{
			_currentTime = _totalTime;
		}

		// This is the frame's share of _expGet, so about 1000 points are added over one second.
		// Starting at 10/200, the bar wraps at 200 (the cap becomes 400) and again at 400 (the cap
		// becomes 800), ending near 410/800.
		float widthInc = Time.deltaTime / _totalTime * _expGet;
		_curExp += widthInc;
		_acumExp += widthInc;
        
		float percent = _curExp / _maxExpCurLevel;

        if (_curExp >= _maxExpCurLevel) 
		{
			_curExp -= _maxExpCurLevel;
			levelUp ();
		}
        CSTransform.setScale(_bar, percent, 1);

        _expText.text = Mathf.Floor(_curExp).ToString("#.") + "/" + _maxExpCurLevel;

		if (_currentTime >= _totalTime) 
		{
			_movingBar = false;
			// The last frame's full deltaTime can push _acumExp past _expGet, so subtracting the
			// excess makes the final total match _expGet exactly.
			_curExp -= _acumExp - _expGet;
			percent = _curExp / _maxExpCurLevel;
			CSTransform.setScale (_bar, percent, 1);
			_expText.text = _curExp.ToString("#.") + "/" + _maxExpCurLevel;
		}
	}

}
