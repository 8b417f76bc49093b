/// <summary>
/// Groups the upgrade bar, its background and its time text so one call attaches all three to an
/// entity or detaches them. With selected true, it registers each child on the entity, shows each
/// one and listens for the end of an upgrade or removal. Either finish calls setupWith(null,
/// false), which hides the children, removes their listeners and clears the entity. When selected
/// is false, the entity argument is ignored, and getBattleMapEntity returns null while nothing is
/// attached.
/// </summary>
public class BHUDUpgradeBarParent : BHUD {

    public BHUDUpgradeBar _upgradeBar;
    public BHUDUpgradeBarBG _upgradeBarBG;
    public BHUDUpgradeBarTimeText _upgradeBarTimeText;
    private BattleMapGameEntity _battleMapEntity;

    public void setupWith(BattleMapGameEntity battleMapEntity, bool selected = false) {
        if (selected) {
            _battleMapEntity = battleMapEntity;
            _upgradeBar.setBuildingAndRegisterListeners(battleMapEntity);
            _upgradeBar.show();

            _upgradeBarBG.setBuildingAndRegisterListeners(battleMapEntity);
            _upgradeBarBG.show();

            _upgradeBarTimeText.setBuildingAndRegisterListeners(battleMapEntity);
            _upgradeBarTimeText.show();


            _battleMapEntity.getController().getListeners().addFinishUpgradeListener(finishUpgrade);
            _battleMapEntity.getController().getListeners().addFinishRemoveListener(finishRemove);
        } else {
            _upgradeBar.hide();
            _upgradeBar.unRegisterAllListeners();

            _upgradeBarBG.hide();
            _upgradeBarBG.unRegisterAllListeners();

            _upgradeBarTimeText.hide();
            _upgradeBarTimeText.unRegisterAllListeners();
            if (_battleMapEntity != null) {
                _battleMapEntity.getController().getListeners().removeFinishUpgradeListener(finishUpgrade);
                _battleMapEntity.getController().getListeners().removeFinishRemoveListener(finishRemove);

            }
            _battleMapEntity = null;
        }
    }

    private void finishRemove() {
        finishUpgrade(true);
    }

    private void finishUpgrade(bool finishOk) {
        setupWith(null, false);
    }

    public BattleMapGameEntity getBattleMapEntity() {
        return _battleMapEntity;
    }

}
