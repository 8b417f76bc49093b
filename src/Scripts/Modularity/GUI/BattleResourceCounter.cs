/*
 * Shows the remaining amount of one resource, total reward minus current, and keeps it current
 * through the battle controller's resource events. The counter hides itself on capturable PVE
 * nodes, when a required building type is absent, or optionally when the total is zero.
 */
using System.Collections.Generic;
using TMPro;

using UnityEngine;

public class BattleResourceCounter : MonoBehaviour
{
    
    public EResource _resource;
    /// <summary>
    /// If any listed building type has no buildings on the battle map, the counter is hidden.
    /// </summary>
    public List<TID> _disableIfNotBuildings;
    public bool _removeIfMaxIsZero;

    protected TextMeshProUGUI _textAmount;

    /// <summary>
    /// Starts at 0, so the first text shows the full total reward.
    /// </summary>
    protected int _curAmount = 0;
    protected int _maxAmount = 0;

    /// <summary>
    /// Virtual so subclasses can read their own data first; updateText is also virtual and runs
    /// inside this method.
    /// </summary>
    public virtual void init(BattleManager attackManager)
    {
        TID targetPlayerType = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getType();
        int targetlevel = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerLevel();
        BigMapNodeModel nodeModel = BaseModel<BigMapNodeModel>.getByTID(targetPlayerType, targetlevel);
        // The node model is looked up from the target player's type and level; capturable PVE
        // nodes outside the tutorial hide the counter.
        if (!GameInfo.Instance.playingTutorial && nodeModel.isPVE() && nodeModel.CanCapture)
        {
            this.gameObject.SetActive(false);
            return;
        }

        
        if (_disableIfNotBuildings != null && _disableIfNotBuildings.Count > 0)
        {
            for (int i = 0; i < _disableIfNotBuildings.Count; i++)
            {
                if (Singleton<BattleMap>.Instance.getAllBuidingsByType(_disableIfNotBuildings[i]).Count == 0)
                {
                    this.gameObject.SetActive(false);
                    return;
                }
            }
        }
        
        // Looked up only after the early returns, so hidden counters never touch the Text child.
        _textAmount = transform.Find("Text").GetComponent<TextMeshProUGUI>();

        BattleController battleController = attackManager.getBattleController();
        battleController.OnCurResourceChanged += handleCurrentResourceChange;
        battleController.OnTotResourceChanged += handleMaxResourceChange;

        // For example, a total of 5000 with nothing taken shows 5000, and after 1200 is taken it
        // shows 3800.
        _maxAmount = battleController.getBattleInfo().getTotalResourceReward(_resource);
        updateText();

        // The counter hides after subscribing and writing text, and deactivating it does not
        // remove the event handlers.
        if (_removeIfMaxIsZero && _maxAmount <= 0)
        {
            this.gameObject.SetActive(false);
        }
    }

    private void handleCurrentResourceChange(EResource res, int amount)
    {
        // Each handler ignores events for other resources.
        if (res == _resource)
        {
            _curAmount = amount;
            updateText();
        }
    }

    private void handleMaxResourceChange(EResource res, int max)
    {
        if (res == _resource)
        {
            _maxAmount = max;
            updateText();
        }
    }

    protected virtual void updateText()
    {
        _textAmount.text = (_maxAmount - _curAmount).ToString();
    }

    private void OnDestroy()
    {
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }

        // Guards against the battle map or its attack manager being gone before unsubscribing.
        if (Singleton<BattleMap>.Instance != null && Singleton<BattleMap>.Instance.getAttackManager() != null)
        {
            Singleton<BattleMap>.Instance.getAttackManager().getBattleController().OnCurResourceChanged -= handleCurrentResourceChange;
            Singleton<BattleMap>.Instance.getAttackManager().getBattleController().OnTotResourceChanged -= handleMaxResourceChange;
        }
    }
}
