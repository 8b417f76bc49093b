/*
 * For each building and attacker range, collects the coarse range-grid cells lying at that range
 * around the building and splits them into numbered groups wherever wall or blocked cells break
 * the ring. fillRange walks unit-vs-building combat data from the longest range to the shortest
 * and calls process for each building that is neither a wall nor an army camp. process projects
 * precomputed offsets around the building's pivot onto hrchyRangeGrid. It writes range or overlap
 * codes there and updates the cell-to-buildings map held by the battle map. createRangePackage
 * then stores the cells with their group IDs in buildingToRangePacks.
 */
using GarnoVik.Ai.TPS;
using System.Collections.Generic;
using UnityEngine;

using System.Linq;

namespace GarnoVik.Ai.TPS {

public class HrchyAttackRangeHelper {

    /// <summary>
    /// Group ID given to every cell when no blocking cell splits the ring.
    /// </summary>
    public const byte ID_OF_ONLY_ONE_RANGE_PACKAGE = 0;

    private const int archerRangeFAKE = 1;

    /// <summary>
    /// Building ID, then attacker range, then package. A pair is built only once; later calls for
    /// the same pair return early.
    /// </summary>
    private IDictionary<int, Dictionary<int, RangePackage>> buildingToRangePacks;

    public HrchyAttackRangeHelper() {
        this.buildingToRangePacks = new Dictionary<int, Dictionary<int, RangePackage>>();
    }

    public void fillRange(IList<Building> buildings, TacticalPositionSystem TPS) {
        IList<CombatCombination.CombatData> unitVsBuildingComat = TPS.getCombatCombination().getUnitVsBuildingCombatData();
        // Longer ranges are written first, so a shorter range processed later overwrites cells
        // holding a longer one.
        IList<CombatCombination.CombatData> unitVsBuildingSorted = unitVsBuildingComat.OrderByDescending(o => o.ownerRange).ToList();

        for (int i = 0; i < unitVsBuildingSorted.Count; i++) {

            // Ranges of 4 or less get no ring.
            if (unitVsBuildingSorted[i].ownerRange <= 4) {
                continue;
            }

            for (int j = 0; j < buildings.Count; j++) {
                TID tid = buildings[j].buildingModel.TID;

                if (tid == TID.TID_BUILDING_WALL || tid == TID.TID_BUILDING_ARMY_CAMP) {
                    continue;
                }
                this.process(buildings[j], true, unitVsBuildingSorted[i]);
            }
        }
       
    }

    private void process(Building building, bool isFillingRange, CombatCombination.CombatData unitVSBuildingCombatData) {
        

        IDictionary<Point, List<Building>> rangeHrchCellToBuildings = building.battleMap.map.rangeHrchCellToBuildings;
        Grid grid = building.battleMap.map.hrchyNavGrid;
        Grid grid2 = building.battleMap.map.hrchyRangeGrid;
        TacticalPositionSystem tPS = building.battleMap.getTPS();

        Point centerBlockCell = building.getBlockingPivotCell();
        // The pivot becomes a flat index so the precomputed offsets can simply be added to it.
        int indxCenterBlockCell = GridExtensions.cellToIndx(building.getBlockingPivotCell(), Constants.BATTLE_MAP_GRID_SPACE);
        Point point;
        point = new Point();
        
        IList<Point> collisionPoints = new List<Point>();
        IList<Point> hrchPoints = new List<Point>();

        IList<Point> blocks = new List<Point>();

        Point centerHrchCell = GridExtensions.gridSpaceToGridSpace(building.getCenterCell(), Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
        int rangeCode = TIDExtensions.getRangeCodeOf(building.buildingModel.TID, unitVSBuildingCombatData.ownerRange);

        // The offsets depend on attacker size, attacker range and the building's collision width,
        // and are relative to the pivot index.
        IList<PointMetadata> potentialBlockingCells = tPS.retrieveNormalizedPoints(unitVSBuildingCombatData.ownerSize, unitVSBuildingCombatData.ownerRange, building.cellsCollW);
        for (int i = 0; i < potentialBlockingCells.Count; i++) {
            GridExtensions.indxToCell(ref point, potentialBlockingCells[i].normalizedIndx + indxCenterBlockCell, Constants.BATTLE_MAP_GRID_SPACE);

            // Fine cells whose squared distance from the pivot is 2500 or more, i.e. 50 cells or
            // further, are dropped.
            if (point.distSq(centerBlockCell) >= 2500) {
                continue;
            }
            // Several fine cells map to one coarse cell, so collisionPoints is deduplicated while
            // keeping first-seen order; createRangePackage walks that order as a closed ring.
            Point collisionPoint = GridExtensions.gridSpaceToGridSpace(point, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);

            if (!collisionPoints.Contains(collisionPoint)) {
                collisionPoints.Add(collisionPoint);
            }

            // Off-grid cells stay in collisionPoints but skip all grid writes.
            if (!GridExtensions.validCell(collisionPoint.x, collisionPoint.y, grid2.nCols, grid2.nRows)) {
                continue;
            }
            int idInGrid = grid2.getValue(collisionPoint.x, collisionPoint.y);
            int idRange = TIDExtensions.getRangeOfRangeCode(idInGrid);

            if (isFillingRange) {

                // An empty cell, or one holding a longer range, takes this building's code, and
                // the straight path back to the centre is filled as well. Otherwise the cell
                // becomes an overlap if it already is one or if a single other building owns it.
                if (idInGrid == 0 || unitVSBuildingCombatData.ownerRange < idRange) {
                    this.addRangeTIDAndBuilding(grid2, rangeHrchCellToBuildings, rangeCode, collisionPoint, building);

                    this.fillFromHrchCellToHrchCellCenter(grid2, rangeHrchCellToBuildings, hrchPoints, rangeCode, collisionPoint, centerHrchCell, building);
                }
                else {

                    bool isHrchyCellOverlap = TIDExtensions.isOverlapRangeCode(idInGrid);

                    int theOnlyBuildingInCell = -1;
                    // The map is indexed directly, so every non-zero grid cell must already have
                    // an entry there.
                    if (!isHrchyCellOverlap && rangeHrchCellToBuildings[collisionPoint].Count == 1) {
                        theOnlyBuildingInCell = rangeHrchCellToBuildings[collisionPoint][0].getID();
                    }

                    if (isHrchyCellOverlap || (theOnlyBuildingInCell != -1 && theOnlyBuildingInCell != building.getID())) {
                        setOverlapRangeAndAddBuilding(grid2, rangeHrchCellToBuildings, hrchPoints, collisionPoint, building, unitVSBuildingCombatData.ownerRange);
                    }
                }

                // The navigation grid at the same coarse cell decides whether the cell is a wall
                // or blocked; such cells become the blocks that split the ring into groups.
                TID tid = (TID)grid.getValue(collisionPoint.x, collisionPoint.y);
                if (PathFinderExtensions.isTid(TID.TID_BUILDING_WALL, tid) || PathFinderExtensions.isTid(TID.TID_BLOCKED, tid)) {
                    if (!blocks.Contains(collisionPoint)) {
                        blocks.Add(collisionPoint);
                    }
                }

                this.fillFromHrchCellToHrchCellCenter(grid2, rangeHrchCellToBuildings, hrchPoints, rangeCode, collisionPoint, centerHrchCell, building);  //GO BACK TO CENTER IN ORDER TO FINISH CONE FILLING              
            }
        }

        // A package is built only when cells were collected and not all of them ended up in the
        // overlap list.
        if (isFillingRange && collisionPoints.Count != 0 && collisionPoints.Count != hrchPoints.Count) {
            this.createRangePackage(hrchPoints, collisionPoints, blocks, building, unitVSBuildingCombatData.ownerRange);
        }
    }

    private void addRangeTIDAndBuilding(Grid hrchyRangeGrid, IDictionary<Point, List<Building>> rangeHrchCellToBuildings, int rangeCode, Point hrchCell, Building building) {
        // The cell takes the code, and this building becomes its sole owner, dropping earlier
        // owners.
        hrchyRangeGrid.setValue(hrchCell.x, hrchCell.y, rangeCode);
        if (!rangeHrchCellToBuildings.ContainsKey(hrchCell)) {
            List<Building> buildings = new List<Building>(1) { building };
            rangeHrchCellToBuildings.Add(hrchCell, buildings);
        }
        else {
            rangeHrchCellToBuildings[hrchCell].Clear();
            rangeHrchCellToBuildings[hrchCell].Add(building);
        }
    }

    private void setOverlapRangeAndAddBuilding(Grid grid, IDictionary<Point, List<Building>> rangeHrchCellToBuildings, IList<Point> hrchCellOverlaps, Point hrchCell, Building building, int range) {
        // The overlap code is derived from the range. The building is appended to the cell's
        // owners, and the cell to the overlap list, at most once each.
        int rangeCode = TIDExtensions.getOverlapRangeCode(range);
        grid.setValue(hrchCell.x, hrchCell.y, rangeCode);

        if (!rangeHrchCellToBuildings[hrchCell].Contains(building)) {
            rangeHrchCellToBuildings[hrchCell].Add(building);
        }
        if (!hrchCellOverlaps.Contains(hrchCell)) {
            hrchCellOverlaps.Add(hrchCell);
        }
    }

    /// <summary>
    /// Steps toward the centre one cell per axis each pass until both deltas are zero. For example,
    /// from (5,2) to (0,0) it visits (4,1), (3,0), (2,0), (1,0) and (0,0): the start cell is
    /// skipped and the centre is included.
    /// </summary>
    private void fillFromHrchCellToHrchCellCenter(Grid hrchyRangeGrid, IDictionary<Point, List<Building>> rangeHrchCellToBuildings, IList<Point> hrchCellOverlaps, int rangeCode, Point hrchCell, Point centerHrchCell, Building building) {
        int deltaX = hrchCell.x - centerHrchCell.x;
        int deltaY = hrchCell.y - centerHrchCell.y;
        while (Mathf.Abs(deltaX) > 0 || Mathf.Abs(deltaY) > 0) {

            if (deltaX < 0) {
                hrchCell.x++;
            }
            else if (deltaX > 0) {
                hrchCell.x--;
            }

            if (deltaY < 0) {
                hrchCell.y++;
            }
            else if (deltaY > 0) {
                hrchCell.y--;
            }

            int value = hrchyRangeGrid.getValue(hrchCell.x, hrchCell.y);
            int idRange = TIDExtensions.getRangeOfRangeCode(value);
            int idRange2 = TIDExtensions.getRangeOfRangeCode(rangeCode);
            // This uses the same rule as process, comparing against the range of this building's
            // own code. Only cells already holding a range code can become overlaps; other values
            // are left untouched.
            if (value == 0 || idRange2 < idRange) {
                this.addRangeTIDAndBuilding(hrchyRangeGrid, rangeHrchCellToBuildings, rangeCode, hrchCell, building);
            }
            else if (TIDExtensions.isRangeCode(value)) {

                bool isHrchyCellOverlap = TIDExtensions.isOverlapRangeCode(value);

                int theOnlyBuildingInCell = -1;
                if (!isHrchyCellOverlap && rangeHrchCellToBuildings[hrchCell].Count == 1) {
                    theOnlyBuildingInCell = rangeHrchCellToBuildings[hrchCell][0].getID();
                }

                if (isHrchyCellOverlap || (theOnlyBuildingInCell != -1 && theOnlyBuildingInCell != building.getID())) {
                    setOverlapRangeAndAddBuilding(hrchyRangeGrid, rangeHrchCellToBuildings, hrchCellOverlaps, hrchCell, building, idRange2);
                }
            }

            deltaX = hrchCell.x - centerHrchCell.x;
            deltaY = hrchCell.y - centerHrchCell.y;
        }
    }

    private void createRangePackage(IList<Point> hrchCellOverlaps, IList<Point> possibleHrchCells, IList<Point> blocks, Building building, int range) {
        RangePackage rangePackage = null;
        Dictionary<int, RangePackage> rangeToPackages = null;
        if (this.buildingToRangePacks.TryGetValue(building.getID(), out rangeToPackages)) {
            if (!rangeToPackages.TryGetValue(range, out rangePackage)) {
                // Sized for the non-block cells only.
                rangePackage = new RangePackage(possibleHrchCells.Count - blocks.Count);
                rangeToPackages.Add(range, rangePackage);
            }
            else {
                return;
            }
        }
        else {
            rangePackage = new RangePackage(possibleHrchCells.Count - blocks.Count);
            rangeToPackages = new Dictionary<int, RangePackage>() { { range, rangePackage } };
            this.buildingToRangePacks.Add(building.getID(), rangeToPackages);
        }

        // Without blocks, the whole ring forms group 0.
        if (blocks.Count == 0) {
            for (int i = 0; i < possibleHrchCells.Count; i++) {
                rangePackage.addPoint(possibleHrchCells[i], ID_OF_ONLY_ONE_RANGE_PACKAGE);
            }
        }
        else {
            //startPoint - the cells where path fining grid doesn't contain wall, and also is the last cell 
            //before entering to the wall cell
            Point startPoint = blocks[0];

            //search the start point
            int j = 0;
            // Finds blocks[0] in ring order, then the first non-block cell after it; the walk
            // starts there, or at index 0 if no such cell exists.
            int first = possibleHrchCells.Count;
            bool firstContact = false;
            for (; j < first; j++) {
                if (!firstContact) {
                    firstContact = (startPoint.x == possibleHrchCells[j].x && startPoint.y == possibleHrchCells[j].y);
                }
                else if (!blocks.Contains(possibleHrchCells[j])) {//exit from the wall (it is the point with the id 1)
                    break;
                }
            }
            if (j == first) {
                j = 0;
            }

            //traversal the cells in order to create range packages
            int contactCount = 0;
            // The walk wraps around and visits every index exactly once. Non-block cells take the
            // current ID, which starts at 1.
            int idPathfinding = 1;

            while (first-- > 0) {
                bool block = blocks.Contains(possibleHrchCells[j]);
                if (block) {
                    contactCount++;
                    // After the last block is reached, the remaining cells get ID 1 again, the
                    // same as the first group.
                    if (contactCount == blocks.Count) {
                        idPathfinding = 1;
                    }
                    else {
                        int next = j + 1;
                        if (next == possibleHrchCells.Count) {
                            next = 0;
                        }
                        int prev = j - 1;
                        if (prev == -1) {
                            prev = possibleHrchCells.Count - 1;
                        }
                        // At a block, the ID advances when the previous cell is also a block or
                        // when the cells on either side are not neighbours.
                        bool isNearBlockingCells = blocks.Contains(possibleHrchCells[prev]) || !possibleHrchCells[prev].isNeighbourOf(possibleHrchCells[next]);
                        if (isNearBlockingCells) {
                            idPathfinding++;
                        }
                    }
                }
                else {
                    // The cells are deduplicated and each is visited once, so Dictionary.Add never
                    // meets a repeated point here.
                    rangePackage.addPoint(possibleHrchCells[j], (byte)idPathfinding);
                }

                j++;
                if (j == possibleHrchCells.Count) {
                    j = 0;
                }
            }
        }
    }

    /// <summary>
    /// Returns the live dictionary, not a copy.
    /// </summary>
    public IDictionary<int, Dictionary<int, RangePackage>> getBuildingToRangePack() {
        return this.buildingToRangePacks;
    }

    public void clear() {
        this.buildingToRangePacks.Clear();
    }

    public void onGUI() {
        
    }

    /// <summary>
    /// Maps coarse cells to group IDs and carries a random colour for debug drawing.
    /// </summary>
    public class RangePackage {
        private IDictionary<Point, byte> hrchPointToID;
        public Color colorDebug;

        public RangePackage(int nPoints) {
            this.hrchPointToID = new Dictionary<Point, byte>(nPoints);
            this.colorDebug = ColorExtensions.getRandomColor();
        }

        public void addPoint(Point newPoint, byte id) {
            this.hrchPointToID.Add(newPoint, id);
        }

        public void removePoint(Point newPoint) {
            this.hrchPointToID.Remove(newPoint);
        }

        public byte getPackID(Point p) {
            // Throws KeyNotFoundException for an absent point; tryGetPackID avoids this.
            return this.hrchPointToID[p];
        }

        /// <summary>
        /// An absent point yields 255, so 255 cannot double as a real group ID.
        /// </summary>
        public byte tryGetPackID(Point p) {
            byte value = 0;
            if (this.hrchPointToID.TryGetValue(p, out value)) {
                return value;
            }
            return 255;//wrong
        }

        public byte setPackID(Point p, byte id) {
            // Adds the point or replaces its ID, and returns the ID.
            return this.hrchPointToID[p] = id;
        }

        public bool containsPoint(Point p) {
            return this.hrchPointToID.ContainsKey(p);
        }

        public bool tryGetValue(Point p, out byte id) {
            return this.hrchPointToID.TryGetValue(p, out id);
        }

        public ICollection<Point> getPoints() {
            // Returns a live view of the keys that follows later changes.
            return this.hrchPointToID.Keys;
        }

        public ICollection<byte> getPackages() {
            return this.hrchPointToID.Values;
        }
    }
}
}
