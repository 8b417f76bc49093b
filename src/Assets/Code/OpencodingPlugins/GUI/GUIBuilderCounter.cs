/*
 * Drives the builder counter's extra widgets: it hides the buy-builder signal once the player's
 * maximum builder value reaches the MAX_BUILDERS global, and pulses the notification badge with a
 * Cocos2D scale action in village or big map scenes until the OFFERS_BUILDER_SEEN save key holds a
 * value. Both checks run on every battle map load and through checks(), and the signal check also
 * runs on each counter value change.
 */
using Cocos2D;

using UnityEngine;

public class GUIBuilderCounter : ResourceCounter
{
    GameObject   _buyExtraBuilder;
    GameObject   _notificationBadge;

    protected override void Awake()
    {
        base.Awake();
        _buyExtraBuilder = transform.Find("AddBuilderSignal").gameObject;
        _notificationBadge = transform.Find("AddBuilderSignal/NotificationBadge").gameObject;

        // Removing before adding leaves a single subscription even if Awake runs again on this
        // instance.
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= this.checkBuyExtraButton;
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += this.checkBuyExtraButton;


        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= this.checkNotificationBadge;
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += this.checkNotificationBadge;
    }

    public void checks()
    {
        this.checkNotificationBadge();
        this.checkBuyExtraButton();
    }

    private void checkNotificationBadge()
    {
        if (Singleton<SceneManager>.Instance.isVillage()
             || Singleton<SceneManager>.Instance.isBigMapScene()
            )
        {
            if (!string.IsNullOrEmpty(SaveSys.getString("OFFERS_BUILDER_SEEN")))
            {
                _notificationBadge.SetActive(false);
                // The running-action count on the badge serves as the animation state, so the
                // pulse is stopped only when it is actually running.
                if (CCActionManager.Instance.NumberOfRunningActionsInTarget(this._notificationBadge.transform) > 0)
                {
                    this.finishAnim();
                }
            }
            else
            {
                // Starting only when no action runs keeps repeated checks from stacking several
                // forever-loops on the badge.
                if (CCActionManager.Instance.NumberOfRunningActionsInTarget(this._notificationBadge.transform) <= 0)
                {
                    this.initAnim();
                }
            }
        }
        else
        {
            if (CCActionManager.Instance.NumberOfRunningActionsInTarget(this._notificationBadge.transform) > 0)
            {
                this.finishAnim();
            }
        }

    }

    private void checkBuyExtraButton()
    {
        // This compares the maximum builder value, not the current one, with the cap: with
        // MAX_BUILDERS at 5 and a maximum of 5 the signal is hidden, while below the cap the
        // method leaves the signal as it is.
        int maxBuilder = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.BUILDER);

        // Maximun capacity achieved
        if (maxBuilder >= BaseModel<GlobalsModel>.FindByName("MAX_BUILDERS").NumberValue)
        {
            _buyExtraBuilder.SetActive(false);
            return;
        }
    }

    protected override void changeValues(int currentValue, int maxValue)
    {
        base.changeValues(currentValue, maxValue);
        this.checkBuyExtraButton();
    }


    public void initAnim()
    {
        // One cycle grows the badge to 1.5x in 0.5 s and shrinks it back to 1x in 0.5 s, so it
        // pulses once per second until finishAnim removes the action.
        float duration = 0.5f;
        float newScale = 1.5f;

        CCScaleTo scaleTo1 = new CCScaleTo(duration, newScale);
        CCScaleTo scaleTo2 = new CCScaleTo(duration, 1);
        CCSequence sequence = new CCSequence(scaleTo1, scaleTo2);
        CCRepeatForever forever = new CCRepeatForever(sequence);

        CCActionManager.Instance.AddAction(forever, this._notificationBadge.transform);
    }

    public void finishAnim()
    {
        CCActionManager.Instance.RemoveAllActionsFromTarget(this._notificationBadge.transform);
    }
}
