/*
 * Keeps a defense army building's squad made entirely of one unit model, starting from the
 * building's default unit. Each time the model changes, through changeUnitModel, an upgrade or
 * setupUnitsAfterUpgrade, the squad is cleared and refilled up to the level's unit limit. The
 * formation is only laid out once the last unit of that limit has been created.
 */
using GarnoVik.Game;
namespace CoL.Entities
{
    public class DefenseArmy : HouseBuilding, IUnitHolder
    {
        private const TID DEFAULT_TID_DEF_ARMY          = TID.TID_DEFENSE_UNIT_WARDEN_F_SLING;
        private const TID DEFAULT_TID_PVE_DEF_ARMY      = TID.TID_DEFENSE_UNIT_WARDEN_D_SLING;

        private UnitModel unitModel = null;

        public override bool init(BattleMap world, BuildingModel buildingInfo, Team team, Point cell, int level, int id)
        {
            bool ret = base.init(world, buildingInfo, team, cell, level, id);

           // Runs after base.init, which gives buildingModel its DefaultUnit name.
           unitModel = BaseModel<UnitModel>.FindByName(buildingModel.DefaultUnit);

            return ret;
        }

        public void changeUnitModel(UnitModel newUnitModel)
        {
            // The server is told the building ID and the new TID before the local squad is
            // rebuilt.
            Client.sendCmd(CMD.ChangeDefenseArmyTid, this, new string[] { getID().ToString(), newUnitModel.TID.ToStringAsInt() });
            removeAndCreateNewUnits(newUnitModel);
        }

        /// <summary>
        /// Clears first so that squad.Count starts at zero and climbs to max, which lets the final
        /// createUnit call trigger the layout.
        /// </summary>
        private void removeAndCreateNewUnits(UnitModel newUnitModel)
        {
            clear();
            unitModel = newUnitModel;

            DefenseArmyLevelModel daInfo = BaseModel<DefenseArmyLevelModel>.FindByName(buildingModel.Level.ToString());
            int max = daInfo.getMaxUnits(unitModel.Name);
            for (int i = 0; i < max; ++i)
            {
                createUnit(AdminID.getNextValidID());
            }
        }

        public override void setCell(Point newCell)
        {
            Point oldCell = cell;
            base.setCell(newCell);
            // The regular defense army snaps units back to default formation slots, while the PVE
            // variant passes the move delta, for example (2,-1) after a move from (10,10) to
            // (12,9).
            if (buildingModel.TID == TID.TID_BUILDING_DEFENSE_ARMY)
            {
                resetSquadPosition(); //if we set a new cell, invalidate the current position and
                                      //go with the defaults.
            }
            else if (buildingModel.TID == TID.TID_BUILDING_PVE_DEFENSE_ARMY)
            {
                Point d = newCell - oldCell;
                resetSquadPosition(d.x, d.y);
            }
        }

        public void createUnit(int unitID)
        {
            base.createUnit(unitID, unitModel);

            // patch to reset the structure positions
            DefenseArmyLevelModel daInfo = BaseModel<DefenseArmyLevelModel>.FindByName(buildingModel.Level.ToString());
            int max = daInfo.getMaxUnits(unitModel.Name);
            // Each unit is added with only its idle pose. When the count reaches the level limit,
            // say the fourth of four, all units get their slots, orientation and randomized
            // animation start at once.
            if (squad.Count == max)
            {
                resetSquadPosition();
                orientUnits();
                rndStartStateTimeUnits();
            }
        }

        protected override void startUpgrade()
        {
            base.startUpgrade();
            // Removes the whole squad while the upgrade runs; finishUpgrade rebuilds it.
            clear();
        }

        protected override void finishUpgrade(bool ok)
        {
            base.finishUpgrade(ok);
            if (ok)
            {
                setupUnitsAfterUpgrade();
            }
            else if (!battleMapEntityController.isCreating())
            {
                setupUnitsAfterUpgrade();
            }
        }

		public void setupUnitsAfterUpgrade()
		{
            // Only the regular defense army is rebuilt. It uses the default unit's TID at the main
            // player's research level, so the new squad matches the researched level.
            if (buildingModel.TID == TID.TID_BUILDING_DEFENSE_ARMY)
            {
                UnitModel uModel = BaseModel<UnitModel>.FindByName(buildingModel.DefaultUnit);
                int level = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(uModel.TID);
                removeAndCreateNewUnits(BaseModel<UnitModel>.getByTID(uModel.TID, level));
            }
		}

        public UnitModel getUnitModel()
        {
            return unitModel;
        }

        public void setUnitModel(UnitModel unitModel)
        {
            this.unitModel = unitModel;
        }
    } //end DefenseArmy
}
