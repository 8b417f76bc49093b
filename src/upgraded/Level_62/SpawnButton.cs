/*
 * Base behaviour for the attack bar's spawn buttons. init stores the attack item, wires the click
 * to the UnitsButtonsManager and caches child widgets. The setters then restyle the icon,
 * background, selection frame, amount and level. disableButton and enableButton toggle a greyed
 * state, and enabling also plays a quick grow-and-shrink animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cocos2D;

using TMPro;

public class SpawnButton : MonoBehaviour
{
    protected Image _selectionImage;
    protected TextMeshProUGUI _textAmount;
	protected TextMeshProUGUI _levelText;
    protected UnitsButtonsManager _buttonManager;
	protected int _index;
	protected bool _selected;
    protected Sprite _normalSprite;
    private AttackItem atkItem;
    protected bool _enable = true;
    private float _durationScale = 0.1f;

    public virtual void init(UnitsButtonsManager buttonManager, int index, AttackItem atkItem)
    {
        this.atkItem = atkItem;
		// A listener is added on each init call, so a second init makes one click notify the
		// manager twice.
		GetComponent<Button>().onClick.AddListener(()=>{click();});

        Button b = GetComponent<Button>();
        // In replays the Button is both disabled and non-interactable, so clicks do not reach
        // click().
        b.enabled = b.interactable = !SceneManager.Instance.isReplay();

        _buttonManager = buttonManager;
		_selectionImage = transform.Find("SelectionImage").GetComponent<Image>();
		_textAmount = transform.Find("Text").GetComponent<TextMeshProUGUI>();
		_levelText = transform.Find("LevelText").GetComponent<TextMeshProUGUI>();
        _levelText.text = string.Empty;
		_index = index;
		
		this.enabled = false;
	}

    public void drawColorToIcon(Color color)
    {
        transform.Find("UnitImage").GetComponent<Image>().color = color;
    }

	public void drawColor(Color color)
	{
		foreach(Image img in GetComponentsInChildren<Image>())
		{
			// Every child Image except the one named SelectionImage is tinted, so a greyed button
			// keeps its selection frame's own colour.
			if(img.name.CompareTo("SelectionImage") == 0)
				continue;
			img.color = color;
		}
	}

	public void click()
	{
		_buttonManager.clickInUnitButton(this);
	}

	public virtual void doAction()
	{
	}

	public int getIndex()
	{
		return _index;
	}
	
	public bool isSelected()
	{
		return _selected;
	}

	
	public virtual void setSelected(bool selected)
	{
		_selectionImage.transform.gameObject.SetActive(selected);
		_selected = selected;
	}
	
	public virtual void setBackroundSprite(Sprite sprite)
	{
		Image whiteBackground = transform.Find("WhiteImage").GetComponent<Image>();
		// A null sprite hides the background object rather than clearing its sprite.
		if(sprite != null)
		{
			whiteBackground.sprite = sprite;
		}
		else
		{
            whiteBackground.gameObject.SetActive(false);
		}
	}
	
	public virtual void setSelectedSprite(Sprite sprite)
	{
		if(sprite != null)
		{
			_selectionImage.sprite = sprite;
			_selectionImage.SetNativeSize();
		}
		else
		{
			_selectionImage.enabled = false;
		}
	}
	
	public virtual void setSprite(Sprite sprite)
	{
        if (_normalSprite != null)
        {
            _normalSprite = sprite;
        }
		Image image = transform.Find("UnitImage").GetComponent<Image>();
		if(sprite != null)
		{
			image.sprite = sprite;
		}
		else
		{
            image.gameObject.SetActive(false);
		}
	}
	
	public virtual void setText(string text)
	{
		// Null and empty text both clear the amount.
		if(!string.IsNullOrEmpty(text))
		{
			_textAmount.text = text;
		}
		else
		{
			_textAmount.text = string.Empty;
		}
        
	}
	
	public virtual void setLevel(int level, bool onlyNumber = false)
	{
		// A level of zero or less clears the label. With onlyNumber the label is just "3";
		// otherwise it is the localized level text with <level> replaced by 3.
		if(level > 0)
		{
            if (onlyNumber)
            {
                _levelText.text = level.ToString();
            }
            else
            {
                KeyValuePair<string, string> levelPair = new KeyValuePair<string, string>("<level>", level.ToString());
                _levelText.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, levelPair);
            }
        }
		else
		{
			_levelText.text = string.Empty;
		}
	}
	
	public virtual void setTextColor(Color color)
	{
		_textAmount.color = color;
	}

    public void disableButton()
    {
        // _enable makes both methods no-ops when repeated, so the scale animation plays only on a
        // real change from disabled to enabled.
        if (!_enable)
            return;
        _enable = false;
        drawColor(Color.grey);
        _textAmount.color = Color.red;
    }

    public void enableButton()
    {
        if (_enable)
            return;
        _enable = true;
        drawColor(Color.white);
        _textAmount.color = Color.white;

        // Scales to 1.5 in 0.1 s, then back to 1 in another 0.1 s.
        CCFiniteTimeAction scaleTimeAction1 = new CCScaleTo(_durationScale, 1.5f, 1.5f);
        CCFiniteTimeAction scaleTimeAction2 = new CCScaleTo(_durationScale, 1f, 1f);
        CCSequence seq = new CCSequence(scaleTimeAction1, scaleTimeAction2);
        CCActionManager.Instance.AddAction(seq, transform, false);
    }

    public AttackItem getAttackItem()
    {
        return atkItem;
    }
}
