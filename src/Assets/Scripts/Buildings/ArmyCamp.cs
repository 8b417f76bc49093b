/*
 * Houses units by keeping a list of held units, each with an at-building flag, plus a capacity
 * counter measured in housing space. holdUnit and removeUnit keep the list and the counter in
 * step. In the village scene, init also hooks upgrade, can-build and population listeners and
 * creates a hidden counter label. finishConstruction raises the camp's maximum and shifts the
 * player's population maximum by the same difference. Moving the camp clears every at-building
 * flag and messages each unit, and a Msg_UnitArrivedAtBuilding telegram sets the flag again.
 */
using GarnoVik.Ai.TPS;
using System.Collections.Generic;
using UnityEngine;

public class ArmyCamp : Building, IUnitHolder {

    private CapacityResource capacity;   
    private IList<UnitHolderInfo> holdedUnitsInfo;
    
    private bool _registered = false;
    private BHUDUnitCounter _unitCounterText;

    public ArmyCamp() : base() {
    }

    public override bool init(BattleMap world, BuildingModel buildingInfo, Team team, Point cell, int level, int id) {
        bool initok = base.init(world, buildingInfo, team, cell, level, id);

        // Capacity starts from the model's housing space and holds no units until holdUnit is
        // called.
        this.capacity = new CapacityResource(buildingInfo.HousingSpace);
        this.holdedUnitsInfo = new List<UnitHolderInfo>();

        // Listeners and the counter label are set up only in the village scene; elsewhere the camp
        // just tracks units.
        if (Singleton<SceneManager>.Instance.isVillage()) {
            getListenersInterface().addFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(this.finishConstruction));
            generateFullSignal();
            generateUnitCounterText();
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener(EResource.POBLATION, new ResourceManager.ResourceListener(this.changeInPoblation));
            getListenersInterface().addCanBuildListener(new BuildingControllerListeners.CanBuildListener(this.canBuild), 1);
        }
        return initok;
    }

    public override void setCell(Point cell) {
    }

    private void generateFullSignal() {
    }

    private void generateUnitCounterText() {
        string fullPath = "gui/Signals/StandardText";
        // Instantiates the prefab loaded from Resources and attaches a BHUDUnitCounter, which is
        // parented to the camp's GUI child at its local origin and starts hidden.
        this._unitCounterText = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(fullPath))).AddComponent<BHUDUnitCounter>();

        this._unitCounterText.name = "FullSignal";

        this._unitCounterText.transform.SetParent(base.transform.Find("GUI"));
        this._unitCounterText.transform.localPosition = Vector3.zero;
        this._unitCounterText.init();
        this._unitCounterText.hide();
    }

    public void clear() {
        this.capacity.clear();
        this.holdedUnitsInfo.Clear();
    }

    public bool canAddCapacity(int capToAdd) {
        return this.capacity.canAdd(capToAdd);
    }

    public Point giveEmptyCellForUnit(Unit u) {
        return default(Point);
    }

    /// <summary>
    /// A unit already in the list is ignored, so its housing space is never counted twice. New
    /// entries start with isAtBuilding false.
    /// </summary>
    public void holdUnit(Unit u) {
        bool add = true;
        for (int i = 0; i < this.holdedUnitsInfo.Count; i++) {
            if (u == this.holdedUnitsInfo[i].unit) {
                add = false;
                break;
            }
        }
        if (add) {
            this.holdedUnitsInfo.Add(new UnitHolderInfo(u, false));
            this.capacity.add(u.unitModel.HousingSpace);
        }
    }

    /// <summary>
    /// Only the first matching entry is removed and its housing space freed; an unknown unit
    /// changes nothing.
    /// </summary>
    public void removeUnit(Unit u) {
        for (int i = 0; i < this.holdedUnitsInfo.Count; i++) {
            if (u == this.holdedUnitsInfo[i].unit) {
                this.holdedUnitsInfo.Remove(this.holdedUnitsInfo[i]);
                this.capacity.take(u.unitModel.HousingSpace);
                return;
            }
        }
    }

    /// <summary>
    /// Marks every held unit as away and sends each one, by its ID, a Msg_EntityMoved telegram with
    /// zero delay.
    /// </summary>
    public void armyCampMoved() {
        for (int i = 0; i < this.holdedUnitsInfo.Count; i++) {
            this.holdedUnitsInfo[i].isAtBuilding = false;
            Singleton<MessageDispatcher>.Instance.DispatchMsg(0.0, 0, this.holdedUnitsInfo[i].unit.getID(), MessageType.Msg_EntityMoved, null, true, true);
        }
    }

    private bool canBuild(bool canBuild) {
        // Reacts only when building is allowed and the touch controller is not in the
        // MOVING_BUILDING state. It always returns true, so it never vetoes building.
        if (canBuild && Singleton<TouchController>.Instance.getState() != TouchController.TouchState.MOVING_BUILDING) {           
            this.armyCampMoved();
        }
        return true;
    }

    private void finishConstruction(bool finishOk) {
        if (finishOk) {
            if (!this._registered) {
                this._registered = true;
            }
            // The old maximum is read before being overwritten so that only the difference reaches
            // the player's population maximum, e.g. going from 20 to 25 adds 5.
            int oldCapacity = this.capacity.getMaxCapacity();
            this.capacity.setMaxCapacity(this.buildingModel.HousingSpace);

            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyMaxValue(EResource.POBLATION, this.getMaxCapacity() - oldCapacity);
        }
    }

    private void changeInPoblation(int current, int maxPoblation) {
    }

    public int getCapacity() {
        return this.capacity.getCapacity();
    }

    public int getMaxCapacity() {
        return this.capacity.getMaxCapacity();
    }

    public bool isFull() {
        return this.capacity.isFull();
    }

    /// <summary>
    /// Returns a new list, so callers can change it without touching the camp's entries.
    /// </summary>
    public IList<Unit> getHoldedUnits() {
        IList<Unit> units = new List<Unit>();
        for (int i = 0; i < this.holdedUnitsInfo.Count; i++) {
            units.Add(this.holdedUnitsInfo[i].unit);
        }
        return units;
    }

    /// <summary>
    /// A unit the camp does not hold reports false, the same as a held unit that has not arrived
    /// yet.
    /// </summary>
    public bool isAtBuilding(Unit unit) {
        for (int i = 0; i < this.holdedUnitsInfo.Count; i++) {
            if (unit == this.holdedUnitsInfo[i].unit) {
                return this.holdedUnitsInfo[i].isAtBuilding;
            }
        }
        return false;
    }

    public override bool handleMessage(Telegram msg) {
        // The base class sees every telegram first. True is returned only for unit arrival, whose
        // extraInfo must be the arriving Unit.
        base.handleMessage(msg);

        switch (msg.msg) {
            case MessageType.Msg_UnitArrivedAtBuilding: {
                    this.setAtBuilding((Unit)msg.extraInfo, true);
                    return true;
                }
        }
        return false;
    }

    /// <summary>
    /// Only the first entry for the unit is updated; an unknown unit is ignored.
    /// </summary>
    private void setAtBuilding(Unit u, bool atBuilding) {
        for (int i = 0; i < this.holdedUnitsInfo.Count; i++) {
            if (this.holdedUnitsInfo[i].unit == u) {
                this.holdedUnitsInfo[i].isAtBuilding = atBuilding;
                break;
            }
        }
    }

    public EntityLocalArea getArmyCampLocalArea() {
        return null;
    }
}
