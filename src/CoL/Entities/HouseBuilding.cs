/*
 * Manages a building that houses a squad of units on the defender team, measuring how full it is
 * by summing each unit's HousingSpace against the building's HousingSpace. squad holds the units
 * and hbCells maps each unit ID to its home cell. Both are created in init, so init must run
 * before any other member. Every change to the squad that goes through createUnit, clear or the
 * two ID/TID removeUnit overloads raises OnHousingSpaceChange. Home cells come from fixed
 * formation tables chosen by squad size, placed relative to the building's cell. In the village
 * the building listens to upgrade, placement and selection hooks and to scene loading, which fire
 * the register and unregister events.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CoL.Entities
{
    public class HouseBuilding : DefenseBuilding, IUnitHolder
    {
        #region Events
        /// <summary>
        /// Raised with true to show the building's signal and with false to hide it; see
        /// setSelected and the upgrade handlers.
        /// </summary>
        public delegate void ShowSignal(bool show);
        public event ShowSignal OnShowSignal;

		public delegate void HousingSpaceChange(int current, int max);
        public event HousingSpaceChange OnHousingSpaceChange;

		public delegate void ListenersDependencies();
		public event ListenersDependencies OnRegisterListenersHandler;
		public event ListenersDependencies OnUnRegisterListenersHandler;
        #endregion

        #region Public Static functions
		/// <summary>
		/// Returns the first building in list order that is not still being created and has at
		/// least housingSpace free, or null. Every element must be a HouseBuilding or the cast
		/// throws.
		/// </summary>
		public static HouseBuilding getHouseBuilding(int housingSpace, IList<Building> buildings)
		{
			int totalHS = 0;
			for (int i = 0; i < buildings.Count; ++i) 
			{
                HouseBuilding hBuilding = (HouseBuilding)buildings[i];
				if (hBuilding.getController().isCreating()) 
				{
					continue;
				}

				totalHS = hBuilding.getRemainingHS();
				if (totalHS >= housingSpace) 
				{
                    return hBuilding;
				}
			}

			return null;
		}

        /// <summary>
        /// Sums the maximum space of buildings that are not still being created. Two finished
        /// buildings of 20 and 30 give 50.
        /// </summary>
        public static int getTotalHousingSpace(IList<Building> buildings)
        {
            int totalHS = 0;
            for (int i = 0; i < buildings.Count; ++i)
            {
                HouseBuilding hBuilding = (HouseBuilding)buildings[i];
                if (hBuilding.getController().isCreating())
                {
                    continue;
                }

                totalHS += hBuilding.getMaxHS();
            }

            return totalHS;
        }
        #endregion

        /// <summary>
        /// get id unit - cell
        /// </summary>
        private IDictionary<int, Point> hbCells;
        protected IList<Unit> squad;

        public override bool init(BattleMap world, BuildingModel buildingInfo, Team team, Point cell, int level, int id)
        {
            bool ret = base.init(world, buildingInfo, team, cell, level, id);

            hbCells = new Dictionary<int, Point>();
            squad = new List<Unit>(4);

			// Listener and scene hooks are set up only in the village scene. In other scenes the
			// building still gets its squad but no upgrade or selection behavior.
			if (Singleton<SceneManager>.Instance.isVillage())
			{
			    getListenersInterface().addStartUpgradeListener(startUpgrade);
	            getListenersInterface().addFinishUpgradeListener(finishUpgrade);
	            getListenersInterface().addCanBuildListener(canBuild, 1);
	            getListenersInterface().addSelectedListener(setSelected, 0);

				Singleton<SceneManager>.Instance.OnMapSceneStartLoading += onMapSceneStartLoading;
				Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
			}

			// When no scene is loading, the loaded event will not arrive for this building, so the
			// handler runs directly to fire OnRegisterListenersHandler.
			if (!Singleton<SceneManager>.Instance.isLoadingScene()) 
			{
            	onBattleMapSceneWasLoaded();
			}

            return ret;
        }

		private void onBattleMapSceneWasLoaded()
		{
			if (Singleton<SceneManager>.Instance.isVillage()) 
			{
				if (OnRegisterListenersHandler != null) 
				{
					OnRegisterListenersHandler();
				}

			}
		}

		private void onMapSceneStartLoading(IScene oldScene, IScene curScene)
		{
			if (OnUnRegisterListenersHandler != null)
			{
				OnUnRegisterListenersHandler();
			}
		}

        /// <summary>
        /// The attack range is passed as both range values along with the minimum range. Attack,
        /// replay and scout scenes start in unit detection, and all other scenes stay inactive.
        /// </summary>
        public override void initDefense()
        {
            int buildingAttackRange = buildingModel.AttackRange;
            int buildingAttackMinRange = buildingModel.MinAttackRange;
            convatRangeBehavior = new ArcherCombatRange(battleMap, string.Empty, buildingAttackRange, buildingAttackRange, buildingAttackMinRange);
            sensoryMem = new BuildingSensorMemory(this, convatRangeBehavior);
            targSys = new BuildingTargetingSystem(this);
            targetSelectionRegulator = new Regulator(4, true);
            visionUpdateRegulator = new Regulator(1, true);
            targetSelectionRegulator = new Regulator(0, true);
            visionUpdateRegulator = new Regulator(0, true);
            stateMachine = new DefenseBuildingStateMachine(this);
            if (Singleton<SceneManager>.Instance.isAttackOrReplay() || Singleton<SceneManager>.Instance.isScout())
            {
                stateMachine.setCurrentState(DetectUnitsDefenesArmyState.Instance);
            }
            else
            {
                stateMachine.setCurrentState(InactiveState.Instance);
            }
        }

        /// <summary>
        /// Selecting hides the signal. Deselecting shows it again unless an upgrade is running.
        /// Always returns true.
        /// </summary>
        public bool setSelected(bool selected)
        {
            if (selected)
            {
                if (OnShowSignal != null)
                {
                    OnShowSignal(false);
                }
            }
            else if (!battleMapEntityController.isUpgrading())
            {
                if (OnShowSignal != null)
                {
                    OnShowSignal(true);
                }
            }
            return true;
        }

        /// <summary>
        /// Drops all home cells, removes every unit from the defender team and reports the now
        /// empty squad.
        /// </summary>
        public void clear()
        {
            hbCells.Clear();
            clearSquads();

            if (OnHousingSpaceChange != null)
            {
                OnHousingSpaceChange(getCurHS(), getMaxHS());
            }
        }

        private void clearSquads()
        {
            //remove existing units in the battlemap
            for (int i = 0; i < squad.Count; ++i)
            {
                battleMap.getDefenderTeam().removeUnit(squad[i], -1);
            }
            squad.Clear();
        }

        protected void orientUnits()
        {
            for (int i = 0; i < squad.Count; i++)
            {
                setIdleAndOrientUnit(squad[i]);
            }
        }

        /// <summary>
        /// Faces the unit along the direction from the building center to the unit and swaps a
        /// south result for east before switching to idle.
        /// </summary>
        private void setIdleAndOrientUnit(Unit u)
        {
            Utils.Orientation ori = Unit.getOrientation(getCenter(), u.getCenter());
            if (ori == Utils.Orientation.Or_S)
            {
                ori = Utils.Orientation.Or_E;
            }
            else if (ori == Utils.Orientation.Or_W)
            {
                ori = Utils.Orientation.Or_W;
            }
            u.setAnimAndOr("idle", ori);
        }

        protected void rndStartStateTimeUnits()
        {
            for (int i = 0; i < squad.Count; i++)
            {
                squad[i].getAnimSys().rndStartStateTime();
            }
        }

        /// <summary>
        /// Virtual base creation. The unit joins the defender team facing south but has no home
        /// cell until a caller places it.
        /// </summary>
        public virtual Unit createUnit(int unitID, UnitModel unitModel)
        {
            Team defTeam = battleMap.getDefenderTeam();
            Unit unit = battleMap.fillSquad(unitID, unitModel, defTeam);
            unit.setAnimAndOr("idle", Utils.Orientation.Or_S);
            squad.Add(unit);
            if (OnHousingSpaceChange != null)
            {
                OnHousingSpaceChange(getCurHS(), getMaxHS());
            }
            return unit;
        }

		public Unit createUnitIn(int unitID, UnitModel unitModel, int knownMaxUnits = -1)
		{
            Unit nUnit = createUnit(unitID, unitModel);

            int cnt = getUnitCount();
            // With knownMaxUnits the slot is taken from the final formation, so the third of five
            // units gets slot 2 of the five-unit row. Without it, the third unit gets the last
            // slot of the three-unit row.
            Point hbCell = indxToHBCell(cnt - 1, (knownMaxUnits != -1) ? knownMaxUnits : cnt);
            updateUnitInDefenseArmy(nUnit, hbCell, hbCell);
            nUnit.setAnimAndOr("idle", Utils.Orientation.Or_S);

            if (OnHousingSpaceChange != null)
            {
                OnHousingSpaceChange(getCurHS(), getMaxHS());
            }

            return nUnit;
		}

        public Unit createUnitAt(int unitID, UnitModel unitModel, Point cell, int knownMaxUnits = -1)
        {
            Unit nUnit = createUnit(unitID, unitModel);

            int cnt = getUnitCount();
            Point hbCell = indxToHBCell(cnt - 1, (knownMaxUnits != -1) ? knownMaxUnits : cnt);
            updateUnitInDefenseArmy(nUnit, hbCell, cell);

			// A unit spawned away from its home cell starts in the walk animation so it heads
			// home.
			if (hbCell == cell) 
			{
                nUnit.setAnimAndOr("idle", Utils.Orientation.Or_S);
			}
			else
			{
				nUnit.setAnimAndOr("walk", Utils.Orientation.Or_S);
			}

            if (OnHousingSpaceChange != null)
            {
                OnHousingSpaceChange(getCurHS(), getMaxHS());
            }

            return nUnit;
        }

        public bool removeUnit(int unitID)
        {
            int max = squad.Count;
            // Scans from the end and removes only the last unit with that ID.
            while (max-- > 0)
            {
                if (squad[max].getID() == unitID)
                {
                    battleMap.getDefenderTeam().removeUnit(squad[max], -1);
                    squad.RemoveAt(max);
                    if (OnHousingSpaceChange != null)
                    {
                        OnHousingSpaceChange(getCurHS(), getMaxHS());
                    }
                    return true;
                }
            }
            return false;
        }

        public bool removeUnit(TID tid, int level)
        {
            int max = squad.Count;
            int indx = 0;
            while (max-- > 0)
            {
                // Removes only the last unit whose model matches both TID and level.
                if (squad[max].unitModel.TID == tid && squad[max].unitModel.Level == level)
                {
                    battleMap.getDefenderTeam().removeUnit(squad[max], -1);
                    squad.RemoveAt(max);
                    if (OnHousingSpaceChange != null)
                    {
                        OnHousingSpaceChange(getCurHS(), getMaxHS());
                    }
                    return true;
                }
                indx++;
            }
            return false;
        }

        public override void destroy()
        {
            base.destroy();
            getListenersInterface().removeFinishUpgradeListener(finishUpgrade);
            getListenersInterface().removeCanBuildListener(canBuild);
            getListenersInterface().removeSelectedListener(setSelected);
            // Runs after the listeners are removed, so the defender team also loses the units.
            clear();
        }

        protected void resetSquadPosition(int offsetx = 0, int offsety = 0)
        {
            // Without units there is nothing to place, and hbCells is left as it is.
            if (squad == null || squad.Count == 0)
            {
                return;
            }

            hbCells.Clear();
            int max = squad.Count;
            for (int i = 0; i < max; i++)
            {
                // Unit i takes slot i of the formation for the current squad size.
                Point unitCell = indxToHBCell(i, max);
                updateUnitInDefenseArmy(squad[i], unitCell, unitCell);
            }
        }

        protected Point indxToHBCell(int indx, int squadCount)
        {
            byte[][] squadFormations = new byte[][]
            {
                new byte[] {29},                       //x1, count:1
                new byte[] {26, 37},                   //x2, count:2
                new byte[] {20, 26, 37},               //x3, count:3
                new byte[] {20, 26, 43, 37},           //x4, count:4
                new byte[] {11, 14, 33, 38, 51},       //x5, count:5
                new byte[] {30, 12, 18, 45, 33, 51},   //x6, count:6
                new byte[] {30, 12, 18, 45, 33, 51, 14},//x7, count:7
                new byte[] {13, 22, 11, 38, 45, 18, 34, 43}//x8, count:8
            };

            // Row squadCount-1 holds the formation for that squad size. Its entries are indexes
            // that indxToCell converts to offsets using the building's width, then adds to the
            // building's cell. Squads of more than eight all share one cell, the center cell minus
            // (1,1).
            bool anyFormatForSquadCount = squadCount-1 < squadFormations.Length;
            byte[] squadFormat = anyFormatForSquadCount ? squadFormations[squadCount-1] : null;

			if (anyFormatForSquadCount) 
			{
	            byte indxCell = squadFormat[indx];
	            return (GridExtensions.indxToCell(indxCell, buildingModel.Width) + cell);
			}
			else 
			{
				Point thisCell = getCenterCell() - new Point(1,1);
				return thisCell;
			}
        }

        protected void updateUnitInDefenseArmy(Unit unit, Point hbCell, Point spawnCell)
        {
            // The old cell is cleared only when it lies inside the battle map grid, so a unit that
            // was never placed is skipped.
            if (GridExtensions.validCell(unit.cell.x, unit.cell.y, Constants.BATTLE_MAP_GRID_SPACE.numCols, Constants.BATTLE_MAP_GRID_SPACE.numRows))
            {
                unit.clearCell();
            }

            // hbCell is passed by ref and may be moved to a cell that fits the unit's collision
            // size. The stored home is the adjusted cell, while the unit spawns at spawnCell.
            GridExtensions.fixCellGivenSizeAndPos(battleMap.map.navGrid, ref hbCell, unit.cellsCollH, unit.cellsCollW, new TID[0]);
            int unitID = unit.getID();
            hbCells[unitID] = hbCell;
            unit.spawn(spawnCell);
            unit.becomeStatic(true);
            // Tells the unit which building it belongs to, with this building as the extra info.
            Singleton<MessageDispatcher>.Instance.DispatchMsg(0, 0, unitID, MessageType.Msg_AssociateHouseBuilding, this, true);
        }

        /// <summary>
        /// With three units of HousingSpace 2 in a building of 10, getCurHS is 6 and the result is
        /// 4.
        /// </summary>
        public int getRemainingHS()
        {
            return getMaxHS() - getCurHS();
        }

        public bool isFull()
        {
            // Uses equality, so a squad above the maximum does not count as full.
            return getCurHS() == getMaxHS();
        }

        public void removeUnit(Unit u)
        {
            // Only removes the unit from the list. The team, the home cell and the housing event
            // are left untouched.
            squad.Remove(u);
        }

        private bool canBuild(bool canBuild)
        {
            if (canBuild)
            {
                // Placement is valid and the touch is no longer moving the building, so units are
                // sent to their new slots once the move ends.
                if (Singleton<TouchController>.Instance.getState() != TouchController.TouchState.MOVING_BUILDING)
                {
                    notifyUnitsHouseBuildingMoved();
                }
            }
            return true;
        }

        protected override void startUpgrade()
        {
			// In the village the base upgrade start is skipped and only the signal is hidden.
			if (!Singleton<SceneManager>.Instance.isVillage()) 
			{
				base.startUpgrade();
			}
            if (OnShowSignal != null)
            {
                OnShowSignal(false);
            }
        }

        protected virtual void finishUpgrade(bool finishOk)
        {
            // After a successful upgrade the signal returns only when the building still has room
            // and is not selected.
            if (finishOk && !isFull() && !battleMapEntityController.isSelected() && OnShowSignal != null)
            {
                OnShowSignal(true);
            }
        }

        public override void finalize()
        {
			// Unhooks the scene events added in init and drops every register and unregister
			// subscriber.
			Singleton<SceneManager>.Instance.OnMapSceneStartLoading        -= onMapSceneStartLoading;
			Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded 	   -= onBattleMapSceneWasLoaded;
			OnRegisterListenersHandler = null;
			OnUnRegisterListenersHandler = null;
		}

        override public bool handleMessage(Telegram msg)
        {
            // The base handler gets the first chance, and a message it handles stops here.
            if (base.handleMessage(msg))
            {
                return true;
            }

            switch (msg.msg)
            {
                // Consumed with no action.
                case MessageType.Msg_SendDefenseArmyToTarget:
                    return true;

                case MessageType.Msg_BuildingUpgradeTimeFinished:
                    battleMapEntityController.setUpgrading(false);
                    return true;

                case MessageType.Msg_UnitArrivedAtBuilding:
                    // A unit arriving during an attack or replay puts the building back into
                    // detection if it is not already there.
                    if (Singleton<SceneManager>.Instance.isAttackOrReplay() && !stateMachine.isInState(DetectUnitsDefenesArmyState.Instance))
                    {
                        stateMachine.changeState(DetectUnitsDefenesArmyState.Instance);
                    }
                    Unit u = (Unit)msg.extraInfo;
                    setIdleAndOrientUnit(u);
                    return true;
            }
            return false;
        }

		public void notifyUnitsToAttackTarget(BattleMapGameEntity target)
        {
            for (int i = 0; i < squad.Count; ++i)
            {
                // Only units standing on their home cell get the target. Units still walking are
                // skipped.
                if(isAtBuilding(squad[i]))
				{
                    Singleton<MessageDispatcher>.Instance.DispatchMsg(0.0, 0, squad[i].getID(), MessageType.Msg_DefenseArmyGiveMeTargetToAttack, target, true);
				}
            }

            // The building goes inactive after handing out the target.
            stateMachine.changeState(InactiveState.Instance);
        }

        public void notifyUnitsHouseBuildingMoved()
        {
            int squadCount = squad.Count;
            for (int i = 0; i < squadCount; i++)
            {
                int unitID = squad[i].getID();
                Point hbCell = indxToHBCell(i, squadCount);
				// Units already on their new slot keep their state and get no message.
				bool isAlreadyAtCell = (squad[i].cell == hbCell);
				if (isAlreadyAtCell) 
				{
					continue;
				}
                hbCells[unitID] = hbCell;
				squad[i].setAnimAndOr("walk", Utils.Orientation.Or_S);
				Singleton<MessageDispatcher>.Instance.DispatchMsg(0, 0, unitID, MessageType.Msg_HouseBuildingMoved, 0, true);
            }
        }

        public Point getMyCell(int unitId)
        {
            // The dictionary indexer throws for a unit that has no home cell.
            return hbCells[unitId];
        }

        public bool isAtBuilding(Unit u)
        {
            // A unit without a home cell never counts as at the building.
            if (hbCells.ContainsKey(u.getID()))
            {
                return u.cell == hbCells[u.getID()];
            }
            return false;
        }

        public int getUnitCount()
        {
            return squad.Count;
        }

        public int getCurHS()
        {
            int curHS = 0;
            for (int i = 0; i < squad.Count; ++i)
            {
                curHS += squad[i].unitModel.HousingSpace;
            }
            return curHS;
        }

        public int getMaxHS()
        {
            return buildingModel.HousingSpace; ;
        }

        public IList<Unit> getSquad()
        {
            return squad;
        }
    } //end HouseBuilding

	public class UnitHolderInfo
	{
		public Unit unit;
		public bool isAtBuilding;

		public UnitHolderInfo(Unit u, bool isAtBuilding): base()
		{
			unit = u;
			this.isAtBuilding = isAtBuilding;
		}
	
	}
}
