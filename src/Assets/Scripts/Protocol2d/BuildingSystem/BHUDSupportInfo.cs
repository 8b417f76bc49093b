/*
 * Floats a "current/max" housing text above a support-army building, shows it while the building
 * is selected and raises it during an upgrade or removal. The current value is the housing space
 * used by the main player's support units. The maximum is the summed capacity of every
 * support-army building on the battle map. Both are refreshed on unit changes, on registration and
 * when an upgrade finishes. _position holds the resting local position: moveUp offsets it by
 * _movingOffsetY at once, and moveDown schedules a one-shot GlobalTimePlanner timer to restore it,
 * with _invokeIdName keeping that timer's id so a newer move cancels the pending one.
 */
using TMPro;
using UnityEngine;

public class BHUDSupportInfo : BHUD {

    public Color _defaultColor;
    private Vector3 _position;
    private bool _setted;
    private int _invokeIdName = 0;
    private TextMeshProUGUI _text;
    public float _movingOffsetY = 0.2f;
    
    public override void init() {
        base.init();
        _text = GetComponent<TextMeshProUGUI>();
        // The text gets a fixed RGB (0.8, 0.588, 1.0) tint; the serialized _defaultColor is not
        // applied here.
        _text.color = new Color(0.8f, 0.588f, 1.0f);
        setPositionInMiddleTop();
        // The resting position is captured after placement so that setUp and setDown offset from
        // it.
        _position = transform.localPosition;
        // The text stays hidden until selectBuilding shows it.
        hide();
    }

    public override void setPositionInMiddleTop() {
        Point bounds = _bmEntity.getCommonModel().getTotalSize();
        // Height is half the building's tile height times half BATTLE_MAP_TILE_SIZE_Y, plus
        // _offsetYPosition. The entity's center then supplies x and y, with that height added to
        // y. A building 4 tiles tall with a tile height of 1 gives 4 * 0.5 * 1 * 0.5 = 1 above the
        // center, plus the offset.
        transform.position = (bounds.y * 0.5f * Vector3.up * Constants.BATTLE_MAP_TILE_SIZE_Y * 0.5f) + Vector3.up * _offsetYPosition;
        float posX = _bmEntity.getCenter().x;
        float posY = _bmEntity.getCenter().y;
        transform.setPosition(posX, posY + transform.position.y);
        _position = transform.localPosition;
    }

    protected override void registerAllListeners() {
        _bmEntity.getListenersInterface().addSelectedListener(selectBuilding);
        _bmEntity.getListenersInterface().addStartUpgradeListener(moveUp);
        _bmEntity.getListenersInterface().addStartRemoveListener(moveUp);
        _bmEntity.getListenersInterface().addFinishUpgradeListener(moveDownAndCheck);
        _bmEntity.getListenersInterface().addFinishRemoveListener(moveDownSingle);

        // `as` returns null for an entity that is not a SupportArmy, and the next line would then
        // throw NullReferenceException.
        SupportArmy supportArmy = _bmEntity as SupportArmy;
        supportArmy.OnRegisterListenersHandler += onRegisterListenersHandler;
        supportArmy.OnUnRegisterListenersHandler += onRemoveListenersHandler;

        // The main player can be null here, so the unit-change subscription is made only when it
        // exists.
        if (Singleton<DataPersistent>.Instance.getMainPlayer() != null) {
            Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().OnUnitChange += onHousingChange;
        }

        // Fills the text at once instead of waiting for the first unit change.
        onRegisterListenersHandler();

        // If the building is already being created or upgraded when listeners attach, the text
        // starts in the raised position.
        if (_bmEntity.getController().isUpgrading() || _bmEntity.getController().isCreating()) {
            moveUp();
        }
    }

    public override void unRegisterAllListeners() {
        base.unRegisterAllListeners();
        if (_bmEntity != null) {
            _bmEntity.getListenersInterface().removeSelectedListener(selectBuilding);
            _bmEntity.getListenersInterface().removeStartUpgradeListener(moveUp);
            _bmEntity.getListenersInterface().removeStartRemoveListener(moveUp);
            _bmEntity.getListenersInterface().removeFinishUpgradeListener(moveDownAndCheck);
            _bmEntity.getListenersInterface().removeFinishRemoveListener(moveDownSingle);

            SupportArmy supportArmy = _bmEntity as SupportArmy;
            supportArmy.OnRegisterListenersHandler -= onRegisterListenersHandler;
            supportArmy.OnUnRegisterListenersHandler -= onRemoveListenersHandler;

            onRegisterListenersHandler();
            onRemoveListenersHandler();
        }
        if (Singleton<DataPersistent>.Instance.getMainPlayer() != null) {
            Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().OnUnitChange -= onHousingChange;
        }
    }

    private void onRegisterListenersHandler() {
        if (Singleton<DataPersistent>.Instance.getMainPlayer() == null) {
            return;
        }
        // The maximum sums over every support-army building, so each of these HUDs shows the same
        // totals, for example "12/20".
        int currentHousingSpace = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().getHousingSpaceAllUnits();
        int maxHousingSpace = HouseBuilding.getTotalHousingSpace(Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SUPPORT_ARMY));
        onHousingChange(currentHousingSpace, maxHousingSpace);
    }

    private void onRemoveListenersHandler() {
       
    }

    private void onHousingChange(int current, int max) {
        // Guards against calls that arrive before init has fetched the TextMeshProUGUI.
        if (_text == null) {
            return;
        }
        _text.text = current + "/" + max;
    }

    private bool selectBuilding(bool selected) {
        if (selected) {
            // The text stays hidden while the building is being placed or created, even if it is
            // selected.
            if (!_bmEntity.getController().isCreating() && !_bmEntity.getController().isPreCreating()) {
                show();
            }
        } else {
            hide();
        }
        return true;
    }

    private void moveUp() {
        // Cancels any pending setDown timer, so an earlier timer cannot lower the text while a new
        // upgrade or removal is running.
        SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdName);
        setUp();
    }

    private void setUp() {
        transform.localPosition = _position + (Vector3.up * _movingOffsetY);
        _setted = true;
    }

    private void moveDownSingle() {
        moveDown(false);
    }

    /// <summary>
    /// Recomputes the totals only when the given building is a SupportArmy.
    /// </summary>
    private void newBuilding(Building building) {
        if (building is SupportArmy) {
            int currentHousingSpace = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().getHousingSpaceAllUnits();
            int maxHousingSpace = HouseBuilding.getTotalHousingSpace(Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SUPPORT_ARMY));
            onHousingChange(currentHousingSpace, maxHousingSpace);
        }
    }

    private void moveDownAndCheck(bool ok = true) {
        // The size can change with the new level, so the resting position is recomputed and stored
        // before the housing refresh and the delayed drop.
        setPositionInMiddleTop();
        _position = transform.localPosition;
        SupportArmy building = _bmEntity as SupportArmy;

        int currentHousingSpace = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().getHousingSpaceAllUnits();
        int maxHousingSpace = HouseBuilding.getTotalHousingSpace(Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SUPPORT_ARMY));
        onHousingChange(currentHousingSpace, maxHousingSpace);
        moveDown(true);
    }

    private void moveDown(bool ok = true) {
        SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdName);
        // Registers a new timer that calls setDown when it finishes; its id replaces _invokeIdName
        // so the next move can cancel it.
        _invokeIdName = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), getTimeShowAndHide(), new InvokeTimeFinish(setDown), getTimeShowAndHide()).id;
    }

    private void setDown() {
        transform.localPosition = _position;
        _setted = false;
        // After the drop, visibility is re-evaluated from the current selection state.
        selectBuilding(_bmEntity.getController().isSelected());
    }

    protected override void OnDestroy() {
        // Cleanup is skipped while reloading or quitting; otherwise base cleanup runs first, then
        // the listeners are removed.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting) {
            return;
        }
        base.OnDestroy();
        _bmEntity.getListenersInterface().removeSelectedListener(selectBuilding);
        _bmEntity.getListenersInterface().removeStartUpgradeListener(moveUp);
        _bmEntity.getListenersInterface().removeStartRemoveListener(moveUp);
        _bmEntity.getListenersInterface().removeFinishUpgradeListener(moveDown);
        _bmEntity.getListenersInterface().removeFinishRemoveListener(moveDownSingle);

        if (Singleton<DataPersistent>.Instance.getMainPlayer() != null) {
            Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().OnUnitChange -= onHousingChange;
        }
    }
}
