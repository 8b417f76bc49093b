/*
 * Spell variant of the spawn button. In replays it hides its mana image, amount text and
 * downImage. It shrinks its background by ten percent each time a background sprite is set, so two
 * calls leave it at 81 percent.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpawnSpellButton : SpawnButton
{
	public SpawnSpellButton()
	{
	}

    public override void init(UnitsButtonsManager buttonManager, int index, AttackItem atkItem)
    {
        base.init(buttonManager, index, atkItem);
         
        if(SceneManager.Instance.isReplay())
        {
			transform.Find("ManaImage").gameObject.SetActive(false);
			_textAmount.gameObject.SetActive(false);
			transform.Find("downImage").gameObject.SetActive(false);
		}
    }
    
    public override void setBackroundSprite(Sprite sprite)
	{
        base.setBackroundSprite(sprite);
		RectTransform rt = transform.Find("WhiteImage").GetComponent<RectTransform>();
		rt.sizeDelta = rt.sizeDelta*0.9f;
	}

	public override void doAction()
	{
		Debug.Log("spell");
	}
}
