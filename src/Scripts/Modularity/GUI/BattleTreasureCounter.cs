/*
 * Shows one chest type from the battle's treasure list as an icon, level label and "X" count. The
 * slot index chooses which chest it shows, and the current-count event updates that count.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class BattleTreasureCounter : MonoBehaviour
{
    public TextMeshProUGUI _amount;
    public Image _image;
    public TextMeshProUGUI _levelAmount;

    private int _current;
    private BattleController _battleController;
    private ChestModel chestModel;

    /// <summary>
    /// orderLvl is a zero-based slot index into the treasure dictionary.
    /// </summary>
    public void init(BattleManager attackManager, int orderLvl)
    {
        _battleController = attackManager.getBattleController();
        IDictionary<ChestModel, int> totalTreasures = _battleController.getBattleInfo().getTotalTreasures();
        // The slot needs at least orderLvl + 1 entries; for example, index 2 needs three chests,
        // otherwise the slot hides.
        if (totalTreasures.Count >= orderLvl + 1)
        {
            var keys = totalTreasures.Keys;
            int i = 0;
            // Picks the key at position orderLvl in the dictionary's enumeration order. The
            // post-increment compares before adding, so with index 1 the first key (i = 0) is
            // skipped and the second (i = 1) is taken.
            foreach(ChestModel chest in keys)
            {
                if(i++ >= orderLvl)
                {
                    chestModel = chest;
                    break;
                }
            }

            _current = totalTreasures[chestModel];

            // The chest level replaces the "<level>" placeholder in the localized level text.
            var p1 = new System.Collections.Generic.KeyValuePair<string, string>("<level>", chestModel.Level.ToString());
            _levelAmount.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, p1);

            _battleController.OnCurNumTreasuresChanged += handleCurrentTresauresChange;
            _battleController.OnTotalNumTreasuresChanged += handleMaxTresauresChange;

            if (chestModel != null)
            {
                Sprite iconSprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(chestModel.InCardImage);
                _image.sprite = iconSprite;
            }
            updateText();

        }
        else
        {
            this.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Counts for other chests are ignored; only a matching chestModel updates _current.
    /// </summary>
    public void handleCurrentTresauresChange(ChestModel chestModel, int currentTresaures)
    {
        if(this.chestModel == chestModel)
        {
            _current = currentTresaures;
            updateText();
        }
        
    }

    /// <summary>
    /// The arguments are unused; it only redraws the current count.
    /// </summary>
    public void handleMaxTresauresChange(ChestModel chestModel, int maxTresaures)
    {
        updateText();
    }

    public void updateText()
    {
        // A count of 3 shows "X3".
        _amount.text = "X"+_current.ToString();
    }

    private void OnDestroy()
    {
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }

        if (Singleton<BattleMap>.Instance.getAttackManager() != null)
        {
            Singleton<BattleMap>.Instance.getAttackManager().getBattleController().OnCurNumTreasuresChanged -= handleCurrentTresauresChange;
            Singleton<BattleMap>.Instance.getAttackManager().getBattleController().OnTotalNumTreasuresChanged -= handleMaxTresauresChange;
        }
    }
}
