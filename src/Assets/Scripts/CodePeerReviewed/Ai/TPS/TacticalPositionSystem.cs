/*
 * Builds and answers tactical-position queries on the battle map. generateTacPoints stores
 * normalized point lists in PointDb, keyed by owner size, attack range and target size, taken from
 * every unit-vs-building and unit-vs-unit combination. It then creates per-building point states
 * from those lists and precomputes projectile Bezier curves keyed by cell offset. A query is
 * assembled through createQueryID and the addTo* methods, and query() runs it through the
 * Generator and then the Evaluator. setPointStateOfTarget turns owner and target cells into a
 * normalized index difference before it updates PointDb, while onGUI and render draw debug
 * overlays that DebugConstants flags switch on.
 */
using Cocos2D;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using UnityEngine;


namespace GarnoVik.Ai.TPS //TacticalPositionsSystem
{
    public class TacticalPositionSystem
    {
        /// <summary>
        /// Source of the nav grid used for point generation and of the defender and attacker teams
        /// used for building states and debug drawing.
        /// </summary>
        private BattleMap world;
        /// <summary>
        /// Shared store for normalized point lists and per-entity point properties; generator and
        /// evaluator receive this same instance in init.
        /// </summary>
        private PointDb pointDb;

        private Generator generator;
        private Evaluator evaluator;
        private QueryLibrary queryLibrary;
        /// <summary>
        /// Stays null until generateTacPoints runs, so generateUnitPointStates and render check for
        /// null before they use it.
        /// </summary>
        private CombatCombination combatCombination;
        private HrchyAttackRangeHelper hrchAttackRangeHelper;
        private BezierCurveDb bezierCurveDb;

        /// <summary>
        /// Delegates to init, so every collaborator exists after construction; combatCombination
        /// and the query library contents are still not set up.
        /// </summary>
        public TacticalPositionSystem(BattleMap world)
        {
            init(world);
        }

        /// <summary>
        /// The call order matters: the normalized point lists must be saved before
        /// generateBuildingPointStates reads them, because that method throws when a combination is
        /// not loaded. Each call replaces combatCombination with a fresh instance.
        /// </summary>
        public void generateTacPoints(IList<UnitModel> unitModels, IList<BuildingModel> buildingModels)
        {
            combatCombination = new CombatCombination();
            combatCombination.createUnitsVsUnitsCombinationsCombatData(unitModels);
            combatCombination.createUnitsVsBuildingCombinationsCombatData(unitModels, buildingModels);

            // Must run before generateBuildingPointStates, which looks up exactly these
            // unit-vs-building keys.
            generateAndSaveUnitVsBuildingNormPoints();
            // Saves the unit-vs-unit lists that generateUnitPointStates later reads for each unit.
            generateAndSaveUnitVsUnitNormPoints();
            generateBuildingPointStates();
            //since we must do it for units aswell make shure to re-setup the point states whenever a new unit get reyposses or create
            generateAndSaveBezierCurvesForRangeEntities(unitModels, buildingModels);
        }

        /// <summary>
        /// Creates a new PointDb and then new Generator and Evaluator that take it, so they never
        /// hold a store that init has replaced. The query library is only constructed here and is
        /// filled by initQueryLibrary. The method returns true with no failure path.
        /// </summary>
        public bool init(BattleMap world)
        {
            this.world = world;
            pointDb = new PointDb();
            bezierCurveDb = new BezierCurveDb();

            queryLibrary = new QueryLibrary();
            generator = new Generator(pointDb, queryLibrary);
            evaluator = new Evaluator(this, pointDb);

            hrchAttackRangeHelper = new HrchyAttackRangeHelper();
            return true;
        }

        /// <summary>
        /// Separate from init, so it must be called before any query that looks up queries by name
        /// or id.
        /// </summary>
        public void initQueryLibrary()
        {
            queryLibrary.init();
        }

        /// <summary>
        /// For each unit-vs-building combination, generates the candidate points around a pivot at
        /// the grid centre and saves them under (ownerSize, ownerRange, targetSize). The points are
        /// stored as index offsets from that pivot, so a caller can place them around any entity by
        /// adding the entity's cell index.
        /// </summary>
        private void generateAndSaveUnitVsBuildingNormPoints()
        {
            //STATIC building...owner slice collCells square for tacti points...removed dynamic owner side and the range

            List<PointMetadata> points = null;
            // Integer division picks the centre cell; on a 101 by 80 grid this is (50, 40).
            Point ownerPivotPoint = new Point(Constants.BATTLE_MAP_GRID_SPACE.numCols / 2, Constants.BATTLE_MAP_GRID_SPACE.numRows / 2);

            IList<CombatCombination.CombatData> convatData = combatCombination.getUnitVsBuildingCombatData();
            for (int i = 0; i < convatData.Count; i++)
            {
                // Owner and target sizes are each passed for both width and height, so both
                // footprints are treated as squares.
                points = generator.generateNormalizedPointMTDs(world.map.navGrid,
                                                               ownerPivotPoint,
                                                               convatData[i].targetSize, convatData[i].targetSize,
                                                               convatData[i].ownerRange,
                                                               convatData[i].ownerSize, convatData[i].ownerSize);
                pointDb.saveNormalizedPointMTDs(convatData[i].ownerSize, convatData[i].ownerRange, convatData[i].targetSize, points);
            }
        }

        /// <summary>
        /// Same generation as the unit-vs-building pass, but over the unit-vs-unit combinations;
        /// these lists are what generateUnitPointStates reads.
        /// </summary>
        private void generateAndSaveUnitVsUnitNormPoints()
        {
            //STATIC unit...owner slice collCells square for tacti points...removed dynamic owner side and the range
            List<PointMetadata> points = null;
            Point ownerPivotPoint = new Point(Constants.BATTLE_MAP_GRID_SPACE.numCols / 2, Constants.BATTLE_MAP_GRID_SPACE.numRows / 2);

            IList<CombatCombination.CombatData> convatData = combatCombination.getUnitVsUnitCombatData();
            for (int i = 0; i < convatData.Count; i++)
            {
                points = generator.generateNormalizedPointMTDs(world.map.navGrid,
                                                               ownerPivotPoint,
                                                               convatData[i].targetSize, convatData[i].targetSize,
                                                               convatData[i].ownerRange,
                                                               convatData[i].ownerSize, convatData[i].ownerSize);
                pointDb.saveNormalizedPointMTDs(convatData[i].ownerSize, convatData[i].ownerRange, convatData[i].targetSize, points);
            }
        }

        /// <summary>
        /// Gives every defender building a set of point states for every unit-vs-building
        /// combination, using the combination's target size rather than the building's own size.
        /// The lists must already be saved by generateAndSaveUnitVsBuildingNormPoints.
        /// </summary>
        private void generateBuildingPointStates()
        {
            List<PointMetadata> points = null;
            IList<Building> buildings = world.getDefenderTeam().getBuildings(); // for building vs unit and building vs building(hierarchy)
            IList<CombatCombination.CombatData> convatData = combatCombination.getUnitVsBuildingCombatData();
            for (int i = 0; i < buildings.Count; i++)
            {
                for (int j = 0; j < convatData.Count; j++)
                {
                    // get points for o.size, o.attackrange, target.size
                    if (pointDb.areNormalizedPointMTDsLoaded(convatData[j].ownerSize,
                                                             convatData[j].ownerRange,
                                                             convatData[j].targetSize))
                    {
                        points = pointDb.retrieveNormalizedPointMTDs(convatData[j].ownerSize,
                                                                     convatData[j].ownerRange,
                                                                     convatData[j].targetSize);
                    }
                    else
                    {
                        // Fails hard so that a missing combination shows up at setup instead of
                        // leaving a building without states.
                        throw new UnityException("generateDefBuildingPointStates:: No NormalizedPointMTDsLoaded");
                    }
                    //create states for each point
                    pointDb.createStatesForEntity(true, buildings[i].getID(), points, false);
                }
            }
        }

        /// <summary>
        /// Creates point states for one unit over all unit-vs-unit combinations. It does nothing
        /// before generateTacPoints has run, and throws if a combination's lists are missing.
        /// </summary>
        public void generateUnitPointStates(Unit unit)
        {
            if (combatCombination != null)
            {
                List<PointMetadata> points = null;
                IList<CombatCombination.CombatData> convatData = combatCombination.getUnitVsUnitCombatData();
                for (int i = 0; i < convatData.Count; i++)
                {
                    // get points for o.size, o.attackrange, target.size
                    if (pointDb.areNormalizedPointMTDsLoaded(convatData[i].ownerSize,
                                                             convatData[i].ownerRange,
                                                             convatData[i].targetSize))
                    {
                        points = pointDb.retrieveNormalizedPointMTDs(convatData[i].ownerSize,
                                                                     convatData[i].ownerRange,
                                                                     convatData[i].targetSize);
                    }
                    else
                    {
                        throw new UnityException("generateUnitPointStates:: No NormalizedPointMTDsLoaded");
                    }
                    //create states for each point
                    pointDb.createStatesForEntity(false, unit.getID(), points, true);
                }
            }
        }

        /// <summary>
        /// Buildings are handled first so that largestBuildingSide is known before the unit ranges
        /// are computed. A building gets curves for any projectile that is found, but a unit gets
        /// them only for a ballistic one.
        /// </summary>
        private void generateAndSaveBezierCurvesForRangeEntities(IList<UnitModel> unitModels, IList<BuildingModel> buildingModels)
        {
            int indx = buildingModels.Count;
            int largestBuildingSide = 0;
            while (indx-- > 0)
            {
                BuildingModel bModel = buildingModels[indx];
                if (!string.IsNullOrEmpty(bModel.Projectile))
                {
                    ProjectileModel model = ProjectileModel.FindByName(bModel.Projectile);
                    if (model == null)
                    {
                        Debug.LogError( "projectile name: " + bModel.Projectile + " of building: " + bModel.Name
                                                                                 + " level: " + bModel.Level
                                                                                 + " in buildings excel doesn't match any in Projectiles names excel!");
                        // Skipping here also skips the largestBuildingSide update below, so a
                        // building with an unknown projectile name does not count toward the width
                        // used for unit curves.
                        continue;

                    }
                    // The maximum distance covers the attack range plus the building width plus a
                    // margin of 5; for AttackRange 8 and BuildingW 3 it is 16.
                    generateAndSaveBezierCurvesForProjectile(model, bModel.MinAttackRange, bModel.AttackRange + bModel.BuildingW + 5);
                }
                if (bModel.BuildingW > largestBuildingSide)
                    largestBuildingSide = bModel.BuildingW;
            }
            indx = unitModels.Count;
            while (indx-- > 0)
            {
                UnitModel uModel = unitModels[indx];
                if (!string.IsNullOrEmpty(uModel.Projectile))
                {
                    ProjectileModel model = ProjectileModel .FindByName(uModel.Projectile);
                    if(model != null && model.IsBallistic)
                    {
                        // The unit reach adds half the widest building plus 6; for AttackRange 5
                        // and largest side 4 it is 5 + 2 + 6 = 13. Units with an unknown
                        // projectile name are skipped without a log.
                        generateAndSaveBezierCurvesForProjectile(model, 1, uModel.AttackRange + largestBuildingSide / 2 + 6);
                    }
                }
            }
        }

        /// <summary>
        /// Generates ring points of size 1 for every range from maxCellsDist - 1 down to
        /// minCellsDist. It turns each point back into a cell around the grid-centre pivot and
        /// saves one Bezier config per cell offset under the projectile name.
        /// </summary>
        private void generateAndSaveBezierCurvesForProjectile(ProjectileModel projModel, int minCellsDist, int maxCellsDist)
        {
            Point ownerPivotPoint = new Point(Constants.BATTLE_MAP_GRID_SPACE.numCols / 2, Constants.BATTLE_MAP_GRID_SPACE.numRows / 2);
            // Keeps the original maximum, because the loop below decrements maxCellsDist and every
            // curve must use the same full distance.
            int toEndMaxDistance = maxCellsDist;
            IList<PointMetadata> points = new List<PointMetadata>(100);
            // Adds only 1, so 0 becomes 1 while a negative value stays below 1.
            if (minCellsDist <= 0)
                minCellsDist = minCellsDist + 1;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Projectile: " + projModel.Name);
            sb.AppendLine("minCellsDist : " + minCellsDist + "\t maxCellsDist : " + maxCellsDist);
            int len = 0;
            // The post-decrement compares first and then lowers the value; with min 1 and max 4
            // the ranges generated are 3, 2 and 1.
            while (maxCellsDist-- > minCellsDist)
            {
                var tmp = generator.generateNormalizedPointMTDs(world.map.navGrid,
                                                               ownerPivotPoint,
                                                               1,1,
                                                               maxCellsDist,
                                                               1, 1);

                int tmpIndx = tmp.Count;
                if(len == 0)
                {
                    len = tmpIndx;
                }

                // Copies the ring's points into the combined list in reverse order.
                while(tmpIndx-- > 0)
                {
                    points.Add(tmp[tmpIndx]);
                }
            }
            for (int i = 0; i < points.Count; i++)
            {
                int rootIndx = GridExtensions.cellToIndx(ownerPivotPoint, Constants.BATTLE_MAP_GRID_SPACE);
                // Adding the pivot's index restores the absolute index of the end cell from the
                // stored offset.
                int toEndTileSpaceNormIndex = points[i].normalizedIndx + rootIndx;
                Point toEndTileSpace = GridExtensions.indxToCell(toEndTileSpaceNormIndex, Constants.BATTLE_MAP_GRID_SPACE);
                Vector2 diffPos = GridExtensions.gridSpaceToWorldSpace(ownerPivotPoint, Constants.BATTLE_MAP_GRID_SPACE)
                                - GridExtensions.gridSpaceToWorldSpace(toEndTileSpace, Constants.BATTLE_MAP_GRID_SPACE);

                // Each curve starts at the origin and ends at the pivot-minus-target world offset,
                // so it can later be placed at any shooter position.
                CCBezierConfig config = generator.generateBezierCurve(projModel, Vector2.zero, diffPos, Constants.BATTLE_MAP_GRID_SPACE, toEndMaxDistance, 2);
                // The key is the cell offset pivot minus end cell, which matches the direction of
                // diffPos; getBezierConfig callers must pass an offset in this same direction.
                bezierCurveDb.saveBezierConfig(projModel.Name, ownerPivotPoint - toEndTileSpace, config);
                sb.AppendLine("save: " + projModel.Name + "\t : " + (ownerPivotPoint - toEndTileSpace) + " \t:  " + config);
            }
        }

        /// <summary>
        /// Looks up a curve by projectile name and by the same source-minus-target cell offset used
        /// when it was saved.
        /// </summary>
        public CCBezierConfig getBezierConfig(string projName, Point toEnd)
        {
            return bezierCurveDb.getBezierConfig(projName, toEnd);
        }

        /// <summary>
        /// Empties the stores but leaves combatCombination and world set. The generator and
        /// evaluator keep the same cleared pointDb instance.
        /// </summary>
        public void clear()
        {
            pointDb.clear();
            bezierCurveDb.clear();
            queryLibrary.clear();
            hrchAttackRangeHelper.clear();
        }

        /// <summary>
        /// Empties only the query library; point data and curves stay.
        /// </summary>
        public void clearONLYLIRARY_DEBUG()
        {
            queryLibrary.clear();
        }


        public CombatCombination getCombatCombination()
        {
            return combatCombination;
        }

        /// <summary>
        /// Returns 0 when the name is not registered.
        /// </summary>
        public int getQueryID(string queryName)
        {
            Query q;
            if(!queryLibrary.queriesByName.TryGetValue(queryName, out q))
            {
                return 0;
            }

            return q.queryId;
        }

        /// <summary>
        /// Returns null when no query has this id.
        /// </summary>
        public Query getQuery(int id)
        {
            Query q;
            if(!queryLibrary.queriesById.TryGetValue(id, out q))
            {
                return null;
            }

            return q;
        }

        /// <summary>
        /// Registers a new query by name through the library and hands back its id for the addTo*
        /// calls and query().
        /// </summary>
        public int createQueryID(string queryName)
        {
            return queryLibrary.createQuery(queryName).queryId;
        }

        /// <summary>
        /// Each addTo* overload stores its value with the same addKeyValuePair call. Whether a key
        /// is a generation, weight or condition depends only on the key string the caller passes,
        /// and unlike getQuery these overloads do no TryGetValue check on the id.
        /// </summary>
        public void addToGeneration(int queryId, string generation, float value)
        {
            queryLibrary.queriesById[queryId].addKeyValuePair(generation, value);
        }

        public void addToWeights(int queryId, string weight, float value)
        {
            queryLibrary.queriesById[queryId].addKeyValuePair(weight, value);
        }

        public void addToConditions(int queryId, string condition, float value)
        {
            queryLibrary.queriesById[queryId].addKeyValuePair(condition, value);
        }

        public void addToConditions(int queryId, string condition, short value)
        {
            queryLibrary.queriesById[queryId].addKeyValuePair(condition, value);
        }


        public void addToConditions(int queryId, string condition, bool value)
        {
            queryLibrary.queriesById[queryId].addKeyValuePair(condition, value);
        }

        /**
         * requester or target can be left null if their are obviously not neded for this query
         */ 
        public PointMetadata query(int queryId, BattleMapGameEntity requester, BattleMapGameEntity target)
        {
            // for this query ger generation params aka points that answer generation cond(range,pathfind)
            Query query = queryLibrary.queriesById[queryId];
            // These fields live on the shared Query object, so they overwrite the previous call's
            // entities and persist afterwards; the one-argument query overload sees whatever was
            // left here.
            query.entityRequester = requester;
            query.entityTarget = target;
            /** The heart of TPS **/
            List<PointMetadata> pointMTDs = generator.generatePointMTD(query);

            // The generator's candidate list is narrowed to one point by the evaluator against the
            // current nav grid.
            PointMetadata point = evaluator.evaluatePMTD(world.map.navGrid, pointMTDs, query);

            return point;
        }



        //this is made just for testing for the moment since it dosent return the best point
        public IList<PointMetadata> query(int queryId)
        {
            // for this query ger generation params aka points that answer generation cond(range,pathfind)
            Query query = queryLibrary.queriesById[queryId];

            /** The heart of TPS **/
            IList<PointMetadata> points = generator.generatePointMTD(query);

            // Returns the raw generated candidates without running the evaluator.
            return points;
        }

        //GETTERS of points/states
        public IList<PointMetadata> retrieveNormalizedPoints(int ownerCollWidth, int range, int targetCollWidth)
        {
            // The key is the same (owner size, range, target size) triple used when the lists were
            // saved.
            return pointDb.retrieveNormalizedPointMTDs(ownerCollWidth, range, targetCollWidth);
        }

        public void setPointState(int entityID, int indxPoint, byte state)
        {
            pointDb.setPointState(entityID, indxPoint, state);
        }

        public PointProperties getPointProperties(int entityId, int indxPoint)
        {
            return pointDb.getPointProperties(entityId, indxPoint);
        }

        /// <summary>
        /// Returns the whole per-entity property map that getPointProperties(entityId, indx) reads
        /// one entry from.
        /// </summary>
        public Dictionary<int, PointProperties> getPointStates(int entityId)
        {
            return pointDb.getPointProperties(entityId);
        }


        /// <summary>
        /// The point index is the owner's cell index minus the target's reference cell index; for
        /// example owner index 1205 and target index 1200 give 5. A building target uses its
        /// blocking pivot cell, which matches the root used when building points are drawn.
        /// </summary>
        public void setPointStateOfTarget(Unit entity, BattleMapGameEntity target, byte state = 0, PointMetadata pointMTD = null)
        {
            int ownerIndx = entity.cell.cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
            int targetIndx = 0;
            if(entity.getTargetSys().isTargetingABuilding())
            {
                targetIndx = ((Building)target).getBlockingPivotCell().cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
            }else
            {
                targetIndx = target.cell.cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
            }


            int normalizedIndx = ownerIndx - targetIndx;
            // When the caller's point metadata already has this offset, its pointID is used
            // directly, which avoids the linear search in the index-based overload.
            if(pointMTD != null && normalizedIndx == pointMTD.normalizedIndx)
            {
                setPointState(target.getID(), pointMTD, entity.cellsCollW, entity.convatRangeBehavior.attackRange, target.cellsCollW, state);

            }else
            {
                setPointState(target.getID(), normalizedIndx, entity.cellsCollW, entity.convatRangeBehavior.attackRange, target.cellsCollW, state);
            }
        }

        /// <summary>
        /// Same as the other overload except that the caller supplies the target cell; exceptions
        /// from the index-based update are logged and swallowed so that the caller keeps running.
        /// </summary>
        public void setPointStateOfTarget(Unit entity, BattleMapGameEntity target, Point targetCell, byte state, PointMetadata pointMTD = null)
        {
            int ownerIndx =  entity.cell.cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
            int targetIndx = targetCell.cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
            
            int normalizedIndx = ownerIndx - targetIndx;
            if (pointMTD != null && normalizedIndx == pointMTD.normalizedIndx)
            {
                setPointState(target.getID(), pointMTD, entity.cellsCollW, entity.convatRangeBehavior.attackRange, target.cellsCollW, state);

            }
            else
            {
                try
                {
                    setPointState(target.getID(), normalizedIndx, entity.cellsCollW, entity.convatRangeBehavior.attackRange, target.cellsCollW, state);
                }
                catch(Exception e)
                {
                    Debug.Log(e.ToString());
                }
            }
        }

        /// <summary>
        /// A multi-cell owner starts at pointMTD.pointID, used as a position in the stored list,
        /// and marks ownerSize neighbouring points. A one-cell owner marks only its own offset.
        /// </summary>
        private void setPointState(int targetID, PointMetadata pointMTD, int ownerSize, int range, int targetSize, byte state)
        {
            if(ownerSize > 1)
            {
                IList<PointMetadata> points = pointDb.retrieveNormalizedPointMTDs(ownerSize, range, targetSize);
                int indx = pointMTD.pointID;
                setPointsStates(targetID, points, indx, ownerSize, state);
            }else
            {
                setPointState(targetID, pointMTD.normalizedIndx, state);
            }
        }

        /// <summary>
        /// A multi-cell owner needs a list position, so the offset is found by a linear search. If
        /// the offset is not in the list, nothing is marked; a one-cell owner is marked directly
        /// without a search.
        /// </summary>
        private void setPointState(int targetID, int normPointIndx, int ownerSize, int range, int targetSize, byte state)
        {
            if(ownerSize > 1)
            {
                IList<PointMetadata> points = pointDb.retrieveNormalizedPointMTDs(ownerSize, range, targetSize);
                int i = 0;
                for(; i < points.Count; i++)
                {
                    if (points[i].normalizedIndx == normPointIndx)
                    {
                        break;
                    }
                }
                if (i < points.Count)
                    setPointsStates(targetID, points, i, ownerSize, state);
            }else
            {
                setPointState(targetID, normPointIndx, state);
            }
        }

        /// <summary>
        /// Marks ownerSize consecutive points starting at pointId. It steps forward on bottom,
        /// right and bottom-right sides and backward on top and left sides, wrapping at either end
        /// of the list. On any other side the index does not move, so the same point is marked
        /// again; from index 10 on a bottom side with ownerSize 3 it marks 10, 11 and 12.
        /// </summary>
        private void setPointsStates(int targetID, IList<PointMetadata> points, int pointId, int ownerSize, byte state)
        {
            for (; ownerSize > 0; ownerSize--)
            {
                setPointState(targetID, points[pointId].normalizedIndx, state);
                if (points[pointId].side == Side.bottom_side || points[pointId].side == Side.right_side
                                                                || points[pointId].side == Side.bottom_right_side)
                {
                    pointId++;
                    if (pointId >= points.Count)
                        pointId = 0;

                    continue;
                }else if (points[pointId].side == Side.top_side || points[pointId].side == Side.left_side)
                {
                    pointId--;
                    if (pointId < 0)
                        pointId = points.Count - 1;
                    continue;
                }
            }
        }

        /// <summary>
        /// Draws debug text labels with each tactical point's ID or normalized index, coloured by
        /// point state, for buildings and then for both teams' units. Combinations that do not pass
        /// the DebugConstants size and range filter are skipped.
        /// </summary>
        public void onGUI()
        {
            GUIStyle txtStyle = new GUIStyle(GUI.skin.label);
            txtStyle.normal.textColor = Color.red;
            if (Singleton<DebugConstants>.Instance.drawBuildingTacticalPointsIDs
                || Singleton<DebugConstants>.Instance.drawBuildingTacticalPointsNormIndexes)
            {
                List<PointMetadata> points = null;
                IList<Building> buildings = world.getDefenderTeam().getBuildings(); // for building vs unit and building vs building(hierarchy)
                IList<CombatCombination.CombatData> convatData = combatCombination.getUnitVsBuildingCombatData();
                for (int i = 0; i < buildings.Count; i++)
                {
                    if (buildings[i].isDisabled())
                        continue;
                    for (int j = 0; j < convatData.Count; j++)
                    {
                        if (convatData[j].ownerSize != Singleton<DebugConstants>.Instance.ownerSize && Singleton<DebugConstants>.Instance.ownerSize != 0
                            || (convatData[j].ownerRange != Singleton<DebugConstants>.Instance.ownerRange && Singleton<DebugConstants>.Instance.ownerSize != 0
                                || convatData[j].targetSize != Singleton<DebugConstants>.Instance.ownerRange && Singleton<DebugConstants>.Instance.targetSize != 0))
                        {
                            continue;
                        }

                        // get points for o.size, o.attackrange, target.size
                        points = pointDb.retrieveNormalizedPointMTDs(convatData[j].ownerSize,
                                                                     convatData[j].ownerRange,
                                                                     buildings[i].cellsCollW);
                        // Offsets are added to the building's blocking pivot cell index to get
                        // absolute cells.
                        int indxRoot = buildings[i].getBlockingPivotCell().cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
                        for (int a = 0; a < points.Count; a++)
                        {
                            if(getPointProperties(buildings[i].getID(), points[a].normalizedIndx).state == 1) //available
                                txtStyle.normal.textColor = Color.blue;
                            else if (getPointProperties(buildings[i].getID(), points[a].normalizedIndx).state == 2) //occupied
                                txtStyle.normal.textColor = Color.green;
                            else if (getPointProperties(buildings[i].getID(), points[a].normalizedIndx).state == 0) //blocked
                                txtStyle.normal.textColor = Color.green;

                            Point tilePoint = (points[a].normalizedIndx + indxRoot).indxToCell(Constants.BATTLE_MAP_GRID_SPACE);
                            Vector2 screenPos = GridExtensions.gridSpaceToWorldSpace(tilePoint, Constants.BATTLE_MAP_GRID_SPACE);
                            // GUI coordinates start at the top of the screen, hence the
                            // Screen.height - y flip in the labels below.
                            Vector3 screen3dPos =  Camera.main.WorldToScreenPoint(screenPos);
                            if(Singleton<DebugConstants>.Instance.drawBuildingTacticalPointsIDs)
                                GUI.Label(new Rect(screen3dPos.x, Screen.height - screen3dPos.y, 100 + screen3dPos.x, 20), points[a].pointID + "", txtStyle);
                            else    
                                GUI.Label(new Rect(screen3dPos.x, Screen.height - screen3dPos.y, 100 + screen3dPos.x, 20), points[a].normalizedIndx + "", txtStyle);
                        }


                    }
                }
            }
            if(Singleton<DebugConstants>.Instance.drawUnitsTacticalPointsIDs 
                || Singleton<DebugConstants>.Instance.drawUnitsTacticalPointsNormIndexes)
            {
                List<PointMetadata> points = null;
                IList<CombatCombination.CombatData> convatData = combatCombination.getUnitVsUnitCombatData();
                IList<Unit> defTeamUnits =  world.getDefenderTeam().getUnits();
                IList<Unit> attTeamUnits = world.getAttackerTeam().getUnits();
                // Merges both teams into one list so that a single loop draws every unit.
                IList<Unit> teams = new List<Unit>();
                for (int k = 0; k < defTeamUnits.Count; k++)
                    teams.Add(defTeamUnits[k]);
                for (int k = 0; k < attTeamUnits.Count; k++)
                    teams.Add(attTeamUnits[k]);

                for (int i = 0; i < teams.Count; i++)
                {    
                    for (int j = 0; j < convatData.Count; j++)
                    {
                        if (convatData[j].ownerSize != Singleton<DebugConstants>.Instance.ownerSize && Singleton<DebugConstants>.Instance.ownerSize != 0
                            || (convatData[j].ownerRange != Singleton<DebugConstants>.Instance.ownerRange && Singleton<DebugConstants>.Instance.ownerSize != 0
                                || convatData[j].targetSize != Singleton<DebugConstants>.Instance.ownerRange && Singleton<DebugConstants>.Instance.targetSize != 0))
                        {
                            continue;
                        }

                        // get points for o.size, o.attackrange, target.size
                        points = pointDb.retrieveNormalizedPointMTDs(convatData[j].ownerSize,
                                                                     convatData[j].ownerRange,
                                                                     teams[i].cellsCollW);
                        // The unit root is shifted by (-1, 1) from the unit's cell, while render
                        // uses the unit's cell directly.
                        int indxRoot = (teams[i].cell + new Point(-1,  1)).cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
                        for (int a = 0; a < points.Count; a++)
                        {
                            if (getPointProperties(teams[i].getID(), points[a].normalizedIndx).state == 1) //available
                                txtStyle.normal.textColor = Color.blue;
                            else if (getPointProperties(teams[i].getID(), points[a].normalizedIndx).state == 2) //occupied
                                txtStyle.normal.textColor = Color.green;
                            else if (getPointProperties(teams[i].getID(), points[a].normalizedIndx).state == 0) //blocked
                                txtStyle.normal.textColor = Color.green;

                            Point tilePoint = (points[a].normalizedIndx + indxRoot).indxToCell(Constants.BATTLE_MAP_GRID_SPACE);
                            Vector2 screenPos = GridExtensions.gridSpaceToWorldSpace(tilePoint, Constants.BATTLE_MAP_GRID_SPACE);
                            Vector3 screen3dPos = Camera.main.WorldToScreenPoint(screenPos);
                            if(Singleton<DebugConstants>.Instance.drawBuildingTacticalPointsIDs)
                                GUI.Label(new Rect(screen3dPos.x, Screen.height - screen3dPos.y, 100 + screen3dPos.x, 20), points[a].pointID + "", txtStyle);
                            else    
                                GUI.Label(new Rect(screen3dPos.x, Screen.height - screen3dPos.y, 100 + screen3dPos.x, 20), points[a].normalizedIndx + "", txtStyle);
                        
                        }


                    }
                }
            }

            // The attack range helper draws its own overlay after the tactical point labels.
            hrchAttackRangeHelper.onGUI();
        }

        /// <summary>
        /// Draws one coloured circle per stored point of an entity at cell (normalizedIndx +
        /// indxCell), coloured by the point's state. Each point's failure is logged, so one bad
        /// lookup does not stop the rest.
        /// </summary>
        private void renderEntityTPS(BattleMapGameEntity entity, int indxCell, IList<CombatCombination.CombatData> convatData)
        {
            for (int j = 0; j < convatData.Count; j++) // check if it has entites for attack rage, size
            {
                // we do it for draw debugging tplog
                if (convatData[j].ownerSize != Singleton<DebugConstants>.Instance.ownerSize && Singleton<DebugConstants>.Instance.ownerSize != 0
                    || (convatData[j].ownerRange != Singleton<DebugConstants>.Instance.ownerRange && Singleton<DebugConstants>.Instance.ownerSize != 0
                        || convatData[j].targetSize != Singleton<DebugConstants>.Instance.ownerRange && Singleton<DebugConstants>.Instance.targetSize != 0))
                {
                    continue;
                }
                
                // get points for o.size, o.attackrange, target.size
                List<PointMetadata> points = pointDb.retrieveNormalizedPointMTDs(convatData[j].ownerSize,
                                                                                 convatData[j].ownerRange,
                                                                                 entity.cellsCollW);
                for (int a = 0; a < points.Count; a++)
                {
                    try
                    {
                        if(getPointProperties(entity.getID(), points[a].normalizedIndx).state == 1)
                            DebugUtils.drawCircle((points[a].normalizedIndx + indxCell).indxToCell(Constants.BATTLE_MAP_GRID_SPACE), .02f, Color.red, 4, 0); //availabe 
                        else if (getPointProperties(entity.getID(), points[a].normalizedIndx).state == 2)
                            DebugUtils.drawCircle((points[a].normalizedIndx + indxCell).indxToCell(Constants.BATTLE_MAP_GRID_SPACE), .02f, Color.magenta, 4, 0);//blocked(unit)
                        else if (getPointProperties(entity.getID(), points[a].normalizedIndx).state == 0)
                            DebugUtils.drawCircle((points[a].normalizedIndx + indxCell).indxToCell(Constants.BATTLE_MAP_GRID_SPACE), .02f, Color.green, 4, 0);//blocked(terrain)
                    }catch(Exception e)
                    {
                        Debug.Log(e.Message);
                    }
                }
            }
        }
        
        /// <summary>
        /// Debug drawing gated by DebugConstants flags. It returns before generateTacPoints has
        /// run, because the combinations are still null then.
        /// </summary>
        public void render()
        {
            if (Singleton<DebugConstants>.Instance.drawTacticalPoints)
            {
                if(combatCombination == null)
                {
                    return;
                }
                //unit or dead vs unit...conflict means dead vs unit
                //no unit or dead vs building

                IList<CombatCombination.CombatData> convatData = null;
                if (Singleton<DebugConstants>.Instance.drawTacticalBuildingsPoints)
                {
                    IList<Building> buildings = world.getDefenderTeam().getBuildings(); // for building vs unit and building vs building(hierarchy)
                    convatData = combatCombination.getUnitVsBuildingCombatData();
                    for (int i = 0; i < buildings.Count; i++)
                    {
                        // Walls are left out unless their own flag is set.
                        if (!Singleton<DebugConstants>.Instance.drawTacticalBuildingsPointsWalls
                            && buildings[i].buildingModel.TID == TID.TID_BUILDING_WALL)
                        {
                            continue;
                        }
                        int indxCell = buildings[i].getBlockingPivotCell().cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
                        renderEntityTPS(buildings[i], indxCell, convatData);
                    }
                }
                IList<Unit> units = null;
                if (Singleton<DebugConstants>.Instance.drawTacticalDefUnitsPoints)
                {
                    units = world.getDefenderTeam().getUnits();
                    convatData = combatCombination.getUnitVsUnitCombatData();
                    for (int i = 0; i < units.Count; i++)
                    {
                        int indxCell = units[i].cell.cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
                        renderEntityTPS(units[i], indxCell, convatData);
                    }
                }
                if (Singleton<DebugConstants>.Instance.drawTacticalAttUnitsPoints)
                {
                    units = world.getAttackerTeam().getUnits();
                    convatData = combatCombination.getUnitVsUnitCombatData();
                    for(int i = 0; i < units.Count; i++)
                    {
                        int indxCell = units[i].cell.cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
                        renderEntityTPS(units[i], indxCell, convatData);
                    }
                }


                // For each building with a ballistic projectile, draws every saved curve for that
                // projectile starting at the building centre, shifted by the projectile's start
                // offset and height.
                if (Singleton<DebugConstants>.Instance.drawBuildingsProjBezCurve)
                {
                    IList<Building> buildings = world.getDefenderTeam().getBuildings(); // for building vs unit and building vs building(hierarchy)
                    for (int i = 0; i < buildings.Count; i++)
                    {
                        if(!string.IsNullOrEmpty(buildings[i].buildingModel.Projectile))
                        {
                            ProjectileModel model = ProjectileModel.FindByName(buildings[i].buildingModel.Projectile);
                            if(model.IsBallistic)
                            {
                                var curveMap = bezierCurveDb.getAllBezierConfig(model.Name);
                                foreach(Point point in curveMap.Keys)
                                {
                                    CCBezierConfig config = curveMap[point];
                                    Vector2 p0 = buildings[i].getCenter();
                                    p0 += new Vector2(model.StartOffset, model.StartHeight);
                                    DebugUtils.drawBezierCurve(p0, config, Color.red, 10, 0, false, true);
                                }
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Exposes the shared helper instance; clear() empties this same instance.
        /// </summary>
        public HrchyAttackRangeHelper getHrchAttackRangeHelper()
        {
            return hrchAttackRangeHelper;
        }
    }
}
