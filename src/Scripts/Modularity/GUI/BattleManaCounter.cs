/*
 * Shows current over total mana as text and as a fill bar, updated through the attack items' mana
 * event in attack mode only.
 */
using UnityEngine;

using TMPro;
using UnityEngine.UI;

public class BattleManaCounter : MonoBehaviour
{
    private TextMeshProUGUI _textAmount;
    private AttackItems _attackItems;
    Image _bar;

    private void Awake()
    {
        _attackItems = Singleton<BattleMap>.Instance.getAttackManager().getAttackItems();
        _textAmount = transform.Find("Text").GetComponent<TextMeshProUGUI>();
        _bar = transform.Find("Bar").GetComponent<Image>();

        // Outside attack mode, nothing is subscribed or written, so the text and bar keep their
        // prefab values.
        if (Singleton<SceneManager>.Instance.isAttack())
        {
            _attackItems.OnUpdateManaCounter += updateCounter;
            this.updateCounter(_attackItems.getCurrentMana());
        }
    }

    private void updateCounter(int mana)
    {
        _textAmount.text = mana.ToString() +"/" + _attackItems.getTotalMana();
        // The float casts avoid integer division. For example, mana 15 of 60 shows "15/60" with a
        // fill of 0.25, where integer division would give 0.
        _bar.fillAmount = (float)mana/(float)_attackItems.getTotalMana();
    }

    private void OnDestroy()
    {
        // Unsubscribing is skipped during a reload or an application quit.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return; 
        }

        if (_attackItems != null)
        {
            _attackItems.OnUpdateManaCounter -= updateCounter;
        }
    }
}
