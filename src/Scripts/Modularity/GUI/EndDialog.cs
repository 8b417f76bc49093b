/*
 * The end-of-battle dialog. Awake wires up its star, loot and troop panels and registers itself
 * with AttackGUIManager. updateData plays a win or loss effect and fills the title, damage, stars,
 * loot and troops from battle info. The button sends the player home after a replay or back to the
 * map otherwise.
 */
using System;
using TMPro;

using UnityEngine;
using UnityEngine.UI;
using StarsCounter = EndDialogDamage;

public class EndDialog : GUIBuildingDialog
{
    StarsCounter _damageAndStars;
    EndDialogLoot _loot;
    EndDialogTroopLost _troop;
    bool _clicked = false;

    /// <summary>
    /// Needs the AttackGUIManager singleton, which receives this dialog at the end.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        Transform damabeAndStarsTransform = transform.Find("Dialog/Content/StarCounter");

        // Without a StarCounter child, the panels stay unset and updateData skips them.
        if(damabeAndStarsTransform != null)
        {
            _damageAndStars = damabeAndStarsTransform.GetComponent<StarsCounter>();
            _damageAndStars.init();

            // Passing true makes the lookup include inactive children.
            _loot = GetComponentInChildren<EndDialogLoot>(true);
            _loot.init();

            _troop = GetComponentInChildren<EndDialogTroopLost>(true);
            _troop.init();

            _loot = GetComponentInChildren<EndDialogLoot>(true);
            _loot.init();
        }
        


        Singleton<AttackGUIManager>.Instance.setEndDialog(this);
    }

    public virtual void updateData()
    {
        BattleManager attackManager = Singleton<BattleMap>.Instance.getAttackManager();
        BattleInfo battleInfo = attackManager.getBattleController().getBattleInfo();


        // Play fx
        int curStars = battleInfo.getCurStars();
        // Any star counts as a win for both the effect and the title.
        if(curStars > 0)
        {
            Singleton<BattleMap>.Instance.addEffectAndPlay("WinBattle");
        }
        else
        {
            Singleton<BattleMap>.Instance.addEffectAndPlay("LostBattle");
        }


        // Update Progress Bar
        int stars = battleInfo.getCurStars();
        float percentageDestroyed = battleInfo.getCurPercentageDestroyed();
        // Unity's bool conversion is false for a missing or destroyed component.
        if (_damageAndStars)
        {
            _damageAndStars.updateData(stars, percentageDestroyed);
        }


        // Update Title
        _headerText = transform.Find("Dialog/Header/Text").GetComponent<TextMeshProUGUI>();
        if (stars > 0)
        {
            _headerText.text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_VICTORY);                
            // The victory title uses a green of RGB 115, 225, 88 out of 255; defeat uses pure red.
            _headerText.color = new Vector4(0.45098f, 0.88235f, 0.345098f, 1);
        }
        else
        {
            _headerText.text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_DEFEAT);
            _headerText.color = Color.red;
        }


        if (_loot) _loot.updateData(battleInfo);
        if (_troop) _troop.updateData(attackManager);
       
        // Update Next Step Info
        transform.Find("Dialog/Footer/Exit/Text").GetComponent<TextMeshProUGUI>().text = "Return Home";
    }

   

    public void clickInButton()
    {
        // The flag is never reset, so the dialog starts only one scene change.
        if (_clicked)
            return;

        _clicked = true;
        this.hide();

        // A replay goes back home; any other battle returns to the big map.
        if (Singleton<SceneManager>.Instance.isReplay())
        {
            Singleton<AttackGUIManager>.Instance.goHome();
        }else {
            Singleton<AttackGUIManager>.Instance.returnMap();
        }
    }
}
