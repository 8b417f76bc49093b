using CoreLog;

namespace GarnoVik.Tests{
public class ReplaySpawnUnits_Test {

  public ReplaySpawnUnits_Test () {


    int countSpawn = 50; //how many unit we want to spawn

    // The spawn cell sits 16 cells in from the last column and the last row.
    int x = Constants.BATTLE_MAP_GRID_SPACE.numCols - 16; // search a valid spawn cell
    int y = Constants.BATTLE_MAP_GRID_SPACE.numRows - 16;
    Point spawnCell = new Point (x, y);

    Singleton<BattleMap>.Instance.getAttackManager ().getAttackItems().performAction (5);
    // Post-decrement runs the loop body exactly 50 times.
    while (countSpawn-- > 0) {
      Singleton<BattleMap>.Instance.tryToSpawnUnit (spawnCell);
    }

  }
}
}
