/*
 * Shows "units/capacity" text above a defense-army building while it is selected. init seeds the
 * text with the building's unit count and its model's HousingSpace. Later updates come from the
 * main player's POBLATION resource listener, which supplies both the current and the maximum
 * value.
 */
using UnityEngine;

public class BHUDUnitCounter : BHUD {
    private TextMesh _text;
    public Color _defaultColor = Color.white;
    private string _currentText;

    public override void init() {
        base.init();
        _text = GetComponent<TextMesh>();
        _text.color = _defaultColor;

        // A direct cast, so an entity that is not a DefenseArmy throws here.
        DefenseArmy defenseAlly = (DefenseArmy)_bmEntity;
        int unitCount = defenseAlly.getUnitCount();

        _currentText = _text.text = unitCount + "/" + defenseAlly.buildingModel.HousingSpace;
        
        // Applies the current selection state at once, so an already-selected building shows the
        // counter.
        selectedListener(_bmEntity.getController().isSelected());
        setPositionInMiddleTop();
    }

    protected override void registerAllListeners() {
        _bmEntity.getListenersInterface().addSelectedListener(selectedListener);
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener(EResource.POBLATION, poblationChange);
    }

    public override void unRegisterAllListeners() {
        base.unRegisterAllListeners();
        _bmEntity.getListenersInterface().removeSelectedListener(selectedListener);
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(EResource.POBLATION, poblationChange);
    }

    protected override void OnDestroy() {
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting) {
            return;
        }
        unRegisterAllListeners();
        base.OnDestroy();
    }

    private void poblationChange(int currentValue, int maxValue) {
        checkName(currentValue, maxValue);
    }

    private bool selectedListener(bool selected) {
        if (selected && !_bmEntity.getController().isPreCreating()) {
            show();
        } else {
            hide();
        }
        return true;
    }

    /// <summary>
    /// The TextMesh is written only when the string changes, with _currentText caching the last
    /// value; (5, 10) gives "5/10", and a repeat of 5/10 writes nothing.
    /// </summary>
    private void checkName(int currentValue, int maxValue) {
        string result = currentValue + "/" + maxValue;
        if (_currentText != result) {
            _currentText = _text.text = result;
        }
    }
}
