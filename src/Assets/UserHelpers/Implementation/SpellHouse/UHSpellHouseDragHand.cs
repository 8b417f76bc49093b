/*
 * Animates a hand dragging from the earthquake spell to the first battle spell slot in the spells
 * dialog. update restarts the drag whenever the dialog has no running Cocos2D actions and stops it
 * while the dialog is animating. init must run first to fetch the dialog and the hand.
 */
using UnityEngine;

public class UHSpellHouseDragHand : UserHelperState {

    private GUIHandSpell _hand;

    private Transform _spellsDialog;

    public UHSpellHouseDragHand(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
        
    }

    public override void init()
    {
        _spellsDialog = GUIManager.Instance.getGUIElementyByName(GUIManager.Dialogs.SpellDialog).transform;
        _hand = Singleton<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.HandSpell).GetComponent<GUIHandSpell>();
    }

    public void setHand()
    {
        RectTransform earthQuake = GameObject.Find("Spell Earth quake").GetComponent<RectTransform>();
        Vector3 pos = earthQuake.position;
        // Corner point: half the scaled width to the left and half the scaled height up from the
        // position. At (200,300) with size 100 by 60 and scale 1, this gives (150,330).
        float posX = pos.x - earthQuake.sizeDelta.x * earthQuake.lossyScale.x / 2;
        float posY = pos.y + earthQuake.sizeDelta.y * earthQuake.lossyScale.y / 2;
        float posZ = pos.z;
        pos = new Vector3(posX, posY, posZ);

        RectTransform bar = GameObject.Find("SpellForBattle01").GetComponent<RectTransform>();
        Vector3 pos2 = bar.position;
        posX = pos2.x - bar.sizeDelta.x * bar.lossyScale.x / 2;
        posY = pos2.y + bar.sizeDelta.y * bar.lossyScale.y / 2;
        posZ = pos2.z;
        pos2 = new Vector3(posX, posY, posZ);

        _hand.setFirstPos(pos);
        _hand.setLastPos(pos2);
        _hand.startAnimation();
    }

    public override void update(float time)
    {
        base.update(time);

        // Starting and stopping follow the dialog's running actions, so the hand never plays while
        // the dialog moves.
        if(!_hand.isAnimating())
        {
            if(Cocos2D.CCActionManager.Instance.NumberOfRunningActionsInTarget(_spellsDialog) <= 0)
            {
                setHand();
            }
        }
        else if(Cocos2D.CCActionManager.Instance.NumberOfRunningActionsInTarget(_spellsDialog) > 0)
        {
            _hand.finishAnimation();
        }
    }

    public override void finish()
    {
        _hand.finishAnimation();
    }
}
