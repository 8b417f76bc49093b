using System.IO;
using System.Linq;
using CoL.Entities;
using UnityEngine;
using Xunit;

// Training a troop in the village: the barrack trains it over time, it joins the army and its brain sends it to the army camp.
public class ArmyTests
{
    static ArmyTests()
    {
        port = Village.Port;
    }

    static readonly int port;

    [Fact]
    public void FootmanTrainedInTheBarrackJoinsTheArmyAndHeadsForTheArmyCamp()
    {
        StartRun run = Village.Start();
        try
        {
            Barrack barrack = run.Buildings().OfType<Barrack>().Single();
            UnitModel footman = BaseModel<UnitModel>.getByTID(TID.TID_FOOTMAN, 1);
            ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
            BattleMap map = Singleton<BattleMap>.Instance;
            int food = rm.getCurrentValue(EResource.FOOD);
            int poblation = rm.getCurrentValue(EResource.POBLATION);
            int units = map.getAttackerTeam().getUnits().Count;

            // What the barrack dialog's createUnit does when the player taps the footman and can pay.
            Assert.True(barrack.canAddToProduction(footman.HousingSpace));
            barrack.addUnitToProduction(footman);
            Assert.Equal(food - footman.TrainingCost, rm.getCurrentValue(EResource.FOOD));

            Assert.True(Host.RunUntil(() => map.getAttackerTeam().getUnits().Count > units, (footman.TrainingTime + 5) * 30, StartRun.FrameTime), string.Join("\n", run.Lines));
            Unit unit = map.getAttackerTeam().getUnits().Last();
            Assert.Equal(TID.TID_FOOTMAN, unit.unitModel.TID);
            Assert.Equal(TID.TID_BUILDING_ARMY_CAMP, unit.getBuildingAssociated().getCommonModel().getTID());
            Assert.Equal(poblation + footman.HousingSpace, rm.getCurrentValue(EResource.POBLATION));

            Host.RunFrames(10, StartRun.FrameTime);
            Assert.True(unit.getBrain().isGoalPresentDebug(GoalType.goal_move_to_army_camp));
        }
        finally
        {
            Directory.Delete(Application.persistentDataPath, true);
        }
    }
}
