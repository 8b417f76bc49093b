/*
 * Chooses one spot for a requesting unit from the candidate points around its target. evaluatePMTD
 * turns the query's dictionaries into filter flags. When the requester's policies take ranges into
 * account and the target is any building, it asks getRangePackID for a package id, and an id other
 * than -1 or 0 switches to a search that prefers spots in that package. findBestSpot finds which
 * side of the target the requester is on, maps it to a start index in the point ring and searches
 * outward. getRangePackID leaves rangePackCached and rangePackIDCached in fields that the package
 * search reads afterwards.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using UnityEngine;

namespace GarnoVik.Ai.TPS
{
    /*
     * Used for define the criteria via Query interface and setting what System its using using 
     * with FilterCondition initerface, FilterWeight
     */

    public class Evaluator
    {
        /// <summary>
        /// Source of the building-to-range-package table read in getRangePackID.
        /// </summary>
        private TacticalPositionSystem TPSystem;
        // Manual creation just for caching
        private HrchyAttackRangeHelper.RangePackage rangePackCached;
        /// <summary>
        /// Set by getRangePackID. It is -1 when any lookup misses, otherwise the package byte of
        /// the requester's rangeTIDFound node. The package search compares candidates against it,
        /// so it must be refreshed for the same query first.
        /// </summary>
        private Int32 rangePackIDCached;
        /// <summary>
        /// Supplies, per target id, the PointProperties of each spot keyed by normalized index.
        /// </summary>
        private PointDb pointDb;

        public Evaluator(TacticalPositionSystem TPSystem, PointDb pointDb)
        {
            this.TPSystem = TPSystem;
            this.pointDb = pointDb;
        }

        /// <summary>
        /// Returns the chosen PointMetadata, or null when the search finds nothing usable.
        /// </summary>
        public PointMetadata evaluatePMTD(Grid grid, List<PointMetadata> pointMTDGroup, Query query)
        {
            IDictionary<string, float> genericFloatDic = query.genericFloatDic;
            IDictionary<string, bool> genericBoolDic = query.genericBoolDic;
            IDictionary<string, Int16> genericShortDic = query.genericShortDic;
            ConditionFilter conditionFilter = createConditionFilter(genericFloatDic, genericBoolDic, genericShortDic);
            WeightFilter weightFilter = createWeightFilter(genericFloatDic, genericBoolDic);
            Unit req = (Unit)query.entityRequester;
            // The package search is considered only when this policy is on and the target is any
            // building; unit targets always use the plain nearest-spot search.
            bool takeAccountRanges = req.getPathPlanner().getUnitTermPolices().takeAccountRanges();
            SpotEvaluatorOpions seo = SpotEvaluatorOpions.FindClossest;
            if (takeAccountRanges && query.entityTarget.getCommonModel().getTID().isAnyBuilding())
            {
                Int32 rangePackID = getRangePackID(query);

                // from SHOOT_ENEMY and ROAM_FIND_GROUP node
                // We have found a rangePackID, this target can be shooted from a range point.
                // Its the only way for taking account the range from a path node and 
                // from an attackIntention.
                if (rangePackID != -1 && rangePackID != 0)
                {
                    // 0 is treated like -1 above, so package id 0 never selects this search.
                    seo = SpotEvaluatorOpions.FindClossestEqualPackageId;
                }
            }
            // findBestSpot reads sides_from_attentionTarget with the indexer, so a query without
            // that key fails there even though createConditionFilter treats the key as optional.
            return findBestSpot(grid, pointMTDGroup, query, conditionFilter, weightFilter, genericShortDic, query.genericFloatDic, seo);
        }

        /*
        * Helpers.
        */
        private Int32 getRangePackID(Query query)
        {
            // Reset before the lookups so that a miss at any level returns -1. rangePackCached is
            // written only when the building has an entry; otherwise it keeps the previous query's
            // package.
            rangePackIDCached = -1;
            IDictionary<Int32, Dictionary<Int32, HrchyAttackRangeHelper.RangePackage>> buildingToRangePack =
                TPSystem.getHrchAttackRangeHelper().getBuildingToRangePack();
            Dictionary<int, HrchyAttackRangeHelper.RangePackage> entityRanges = null;
            // Three lookups in turn: the target's id to its per-range packages, then the
            // requester's AttackRange to one RangePackage, then the path planner's rangeTIDFound
            // node to a package byte.
            if (buildingToRangePack.TryGetValue(query.entityTarget.getID(), out entityRanges))
            {
                Unit req = (Unit)query.entityRequester;
                Int32 ownerAttackRange = req.unitModel.AttackRange;
                // On a miss, this TryGetValue stores default(RangePackage) in the field.
                if (entityRanges.TryGetValue(ownerAttackRange, out rangePackCached))
                {
                    // The path node that can be shooted with from AttachmentPoint computed
                    Point tidFound = req.getPathPlanner().rangeTIDFound;
                    Byte pointRangePack = 0;
                    if (rangePackCached.tryGetValue(tidFound, out pointRangePack))
                    {
                        rangePackIDCached = pointRangePack;
                    }
                }
            }
            return rangePackIDCached;
        }

        private ConditionFilter createConditionFilter(
            IDictionary<string, float> genericDic, IDictionary<string, bool> genericBoolDic,
            IDictionary<string, Int16> genericShortDic)
        {
            ConditionFilter cond = ConditionFilter.none;
            Boolean empty_for_puppet = false;
            // A missing key leaves the flag false, so empty_for_puppet is set only when the query
            // stores true.
            genericBoolDic.TryGetValue("empty_for_puppet", out empty_for_puppet);
            if (empty_for_puppet)
            {
                cond |= ConditionFilter.empty_for_puppet;
            }
            Int16 sides_from_attentionTarget = 0;
            if (genericShortDic.TryGetValue("sides_from_attentionTarget", out sides_from_attentionTarget))
            {
                // The stored short is cast straight to ConditionFilter and OR-ed in, so the
                // query's side mask travels in the same flags as empty_for_puppet.
                cond = cond | (ConditionFilter)sides_from_attentionTarget;
            }
            return cond;
        }

        /// <summary>
        /// Only the sign of distance_from_puppet matters. For example, -3 gives
        /// min_distance_from_puppet, 2.5 gives max_distance_from_puppet, and 0 or a missing key
        /// gives none.
        /// </summary>
        private WeightFilter createWeightFilter(IDictionary<string, float> genericDic, IDictionary<string, bool> genericBoolDic)
        {
            WeightFilter weight = WeightFilter.none;
            float distanceFromPuppet = 0;
            genericDic.TryGetValue("distance_from_puppet", out distanceFromPuppet);
            if (distanceFromPuppet < 0)
            {
                weight = WeightFilter.min_distance_from_puppet;
            }
            else if (distanceFromPuppet > 0)
            {
                weight = WeightFilter.max_distance_from_puppet;
            }
            return weight;
        }

        public PointMetadata findBestSpot(Grid grid, List<PointMetadata> pointMTDs, Query query,
            ConditionFilter conditionFilter, WeightFilter weightFilter, IDictionary<string, Int16> genericShortDic,
            IDictionary<string, float> genericFloatDic, SpotEvaluatorOpions SEOptions)
        {
            BattleMapGameEntity entityRequester = query.entityRequester;
            BattleMapGameEntity target = query.entityTarget;
            Point targetCell = new Point();
            // Buildings are located by their blocking pivot cell and other targets by their cell.
            // Each candidate's cell is that cell's flat index plus the candidate's normalized
            // index.
            if (target.getCommonModel().getTID().isAnyBuilding())
            {
                targetCell = ((Building)target).getBlockingPivotCell();
            }
            else
            {
                targetCell = target.cell;
            }
            int eWidth = entityRequester.cellsCollW;
            int eHeight = entityRequester.cellsCollH;
            int targetWidth = target.cellsCollW;
            int targetHeight = target.cellsCollH;
            int pointsCount = pointMTDs.Count;
            // Solves P = 4n + 2W + 2H for n, the corner points per corner. That is the layout
            // getStartingIndx assumes: runs of n+W, n+H, n+W and n+H points. For example, a 2x2
            // target with 16 points gives n = (16-12)/4 + 1 = 2 and four runs of 4.
            int neighbourCornerPoints = ((pointsCount - (targetWidth * 2 + targetHeight * 2 + 4)) / 4) + 1; // Formula For SimmetricalPointGeneration
            int targetCellIndx = targetCell.cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
            Point cell = new Point();
            bool empty_for_puppet = isEmptyForPuppet(conditionFilter);
            // Same short value that createConditionFilter merged; validSpotForPuppet uses it as
            // the mask of allowed sides.
            Side conditionSide = (Side)genericShortDic["sides_from_attentionTarget"];

            // Side of the target's footprint on which the requester's footprint lies; it selects
            // the branch in getStartingIndx.
            Side onSide = SideUtils.isAtSideOfOther(entityRequester.cell, eWidth, eHeight, targetCell, targetWidth, targetHeight);

            int startIndx = getStartingIndx(pointMTDs, onSide, neighbourCornerPoints, entityRequester.cell, eWidth, eHeight, targetCellIndx, targetCell, targetWidth, targetHeight);

            // The plain search returns null when nothing passes. The package search may instead
            // return a valid spot from another package as a fallback.
            if (SEOptions == SpotEvaluatorOpions.FindClossest)
            {
                return findClossestValidSpot(pointMTDs, grid, startIndx, conditionSide, eWidth, eHeight, empty_for_puppet, target.getID(), targetCellIndx);
            }
            return findClossestValidSpotEqualPackageId(pointMTDs, grid, startIndx, conditionSide, eWidth, eHeight, empty_for_puppet, target.getID(), targetCellIndx);
        }

        /// <summary>
        /// Checks the start point, then walks both ways round the ring at growing offsets, + side
        /// first, wrapping at the ends. With 8 points and start 6 the order is 6, 7, 5, 0, 4, 1, 3,
        /// 2, 2; index 2 is reached from both sides at offset 4. Returns the first valid point, or
        /// null.
        /// </summary>
        private PointMetadata findClossestValidSpot(List<PointMetadata> pointMTDs, Grid grid, int startIndx,
            Side conditionSide, int eWidth, int eHeight, bool emptyForPuppet, int targetId, int targetCellIndx)
        {
            int pointsCount = pointMTDs.Count;
            Point cell = new Point();

            // validSpotForPuppet indexes this map by normalized index, so every candidate needs an
            // entry.
            Dictionary<int, PointProperties> entityPointStates =
                pointDb.getPointProperties(targetId);
            PointMetadata pointMTD = pointMTDs[startIndx];
            // First try with the start indx.
            if (validSpotForPuppet(ref cell, grid, pointMTD, entityPointStates, targetCellIndx, conditionSide, emptyForPuppet, eWidth, eHeight))
            {
                return pointMTD;
            }

            int offsetX = 1;
            int pointsDividedBy2 = pointMTDs.Count / 2;
            while (pointsDividedBy2-- > 0)
            {
                pointMTD = pointMTDs[(startIndx + offsetX) % pointsCount];
                if (validSpotForPuppet(ref cell, grid, pointMTD, entityPointStates, targetCellIndx, conditionSide, emptyForPuppet, eWidth, eHeight))
                    return pointMTD;
                // Adding pointsCount once is enough to wrap, because offsetX never exceeds half
                // the count.
                pointMTD = pointMTDs[startIndx - offsetX < 0 ? startIndx - offsetX + pointsCount : startIndx - offsetX];
                if (validSpotForPuppet(ref cell, grid, pointMTD, entityPointStates, targetCellIndx, conditionSide, emptyForPuppet, eWidth, eHeight))
                    return pointMTD;
                offsetX++;
            }
            return null;
        }


        // Is going to be used only when the soldier has rangePackId setted.
        private PointMetadata findClossestValidSpotEqualPackageId(List<PointMetadata> pointMTDs, Grid grid, int startIndx,
            Side conditionSide, int eWidth, int eHeight, bool emptyForPuppet, int targetId, int targetCellIndx)
        {
            // Same outward walk as findClossestValidSpot, but a valid spot is returned at once
            // only when its hierarchy-grid cell maps to rangePackIDCached. The first valid spot
            // mapping to another package becomes the fallback and limits the rest of the walk to
            // 10 more steps. Spots whose cell has no package entry are passed over without effect.
            int pointsCount = pointMTDs.Count;
            Point cell = new Point();

            Dictionary<int, PointProperties> entityPointStates =
                pointDb.getPointProperties(targetId);
            PointMetadata pointMTD = pointMTDs[startIndx];
            PointMetadata selectedPointMTD = null;
            // Once the + direction meets a valid spot in another package, addXNeighbors stops
            // checks that way; substractXNeighbors does the same for the - direction.
            bool addXNeighbors = false; // Beacuse the fastest way of moving a puppet is to add neighbors by x axis
            bool substractXNeighbors = false; // Because the puppet maybe has to move of y axis.
            // Set when the start spot itself was in another package. Then a mismatch in one
            // direction, after the other direction has stopped, ends the walk.
            bool notCheckParentNode = false;
            // Effectively unlimited until a fallback is picked; after that, the loop's
            // post-decrement allows 10 more iterations.
            int pointsToCheckLeft = int.MaxValue;
            // First try with the start indx.
            if (validSpotForPuppet(ref cell, grid, pointMTD, entityPointStates, targetCellIndx, conditionSide, emptyForPuppet, eWidth, eHeight))
            {
                // rangePackCached is keyed by hierarchy-grid cells, so the battle-map cell written
                // by validSpotForPuppet is converted first.
                Point gridHrchyCell = cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
                Byte pointRangePack = 255;
                if (rangePackCached.tryGetValue(gridHrchyCell, out pointRangePack))
                {
                    if (pointRangePack == rangePackIDCached)
                    {
                        return pointMTD;
                    }
                    else
                    {
                        selectedPointMTD = pointMTD;
                        pointsToCheckLeft = 10;
                        notCheckParentNode = true;
                    }
                }
            }

            int offsetX = 1;
            int pointsDividedBy2 = pointMTDs.Count / 2;
            // Stops after count/2 offsets or when the fallback budget runs out, whichever comes
            // first.
            while (pointsDividedBy2-- > 0 && pointsToCheckLeft-- > 0)
            {
                pointMTD = pointMTDs[(startIndx + offsetX) % pointsCount];
                if (!addXNeighbors && validSpotForPuppet(ref cell, grid, pointMTD, entityPointStates, targetCellIndx, conditionSide, emptyForPuppet, eWidth, eHeight))
                {
                    Point gridHrchyCell = cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
                    Byte pointRangePack = 255;
                    if (rangePackCached.tryGetValue(gridHrchyCell, out pointRangePack))
                    {
                        if (pointRangePack == rangePackIDCached)
                        {
                            return pointMTD;
                        }
                        else
                        {
                            // With the - direction already stopped and the start spot already a
                            // fallback, no direction is left to search.
                            if (substractXNeighbors && notCheckParentNode)
                            {
                                break;
                            }
                            addXNeighbors = true;
                            if (selectedPointMTD == null)
                            {
                                selectedPointMTD = pointMTD;
                                pointsToCheckLeft = 10;
                            }
                        }
                    }
                }

                pointMTD = pointMTDs[startIndx - offsetX < 0 ? startIndx - offsetX + pointsCount : startIndx - offsetX];
                if (!substractXNeighbors && validSpotForPuppet(ref cell, grid, pointMTD, entityPointStates, targetCellIndx, conditionSide, emptyForPuppet, eWidth, eHeight))
                {
                    Point gridHrchyCell = cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
                    Byte pointRangePack = 255;
                    if (rangePackCached.tryGetValue(gridHrchyCell, out pointRangePack))
                    {
                        if (pointRangePack == rangePackIDCached)
                        {
                            return pointMTD;
                        }
                        else
                        {
                            if (addXNeighbors && notCheckParentNode)
                            {
                                break;
                            }
                            substractXNeighbors = true;
                            if (selectedPointMTD == null)
                            {
                                selectedPointMTD = pointMTD;
                                pointsToCheckLeft = 10;
                            }
                        }
                    }
                }
                offsetX++;
            }
            // The first mismatched valid spot, or null if no valid spot with a package entry was
            // found.
            return selectedPointMTD;
        }

        /// <summary>
        /// Maps the requester's position to an index in a ring laid out as bottom, right, top and
        /// left runs, each beginning with n corner points. Edge sides offset along their run by the
        /// coordinate gap. For example, bottom_side with n = 2, target x 10 and requester x 11
        /// gives 2 + 1 = 3. Top and left count back from the end of their run. Any Side not listed
        /// leaves index 0.
        /// </summary>
        private int getStartingIndx(List<PointMetadata> pointMTDs, Side side, int neighboursAtCorner, Point entityCell, int eWidth, int eHeight, int targetCellIndx, Point targetCell, int targetWidth, int targetHeight)
        {
            int indx = 0;

            switch (side)
            {
                case Side.bottom_side:
                    indx = neighboursAtCorner + Mathf.Abs(targetCell.x - entityCell.x);
                    break;
                case Side.left_side:
                    indx = (neighboursAtCorner + targetWidth) + (neighboursAtCorner + targetHeight) + (neighboursAtCorner + targetWidth) + (neighboursAtCorner + targetHeight) - Mathf.Abs(targetCell.y - entityCell.y - eHeight);
                    break;
                case Side.right_side:
                    indx = (neighboursAtCorner + targetWidth) + (neighboursAtCorner) + Mathf.Abs(targetCell.y - entityCell.y);
                    break;
                case Side.top_side:
                    indx = (neighboursAtCorner + targetWidth) + (neighboursAtCorner + targetHeight) + (neighboursAtCorner + targetWidth) - Mathf.Abs(targetCell.x - entityCell.x - eWidth);
                    break;
                // Corner sides start at the middle of their n corner points, n/2. When n > 1 they
                // compare the requester's cell with that point's cell and shift within the corner
                // run. With n = 1 the single corner point is used.
                case Side.bottom_left_side:
                    indx = neighboursAtCorner / 2;
                    if (neighboursAtCorner > 1)
                    {
                        Point cellNeigbour = new Point();
                        GridExtensions.indxToCell(ref cellNeigbour, pointMTDs[indx].normalizedIndx + targetCellIndx, Constants.BATTLE_MAP_GRID_SPACE);
                        if (entityCell.x <= cellNeigbour.x && entityCell.y <= cellNeigbour.y)
                        {
                            break;
                        }
                        else if (entityCell.x >= cellNeigbour.x && entityCell.y < cellNeigbour.y)
                        {
                            // For example, a requester two columns right of the middle point moves
                            // the index forward by 2 + 1 = 3.
                            indx += (entityCell.x - cellNeigbour.x) + 1;
                        }
                        else
                        {
                            indx -= (entityCell.y - cellNeigbour.y) + 1;
                        }
                    }
                    break;
                case Side.bottom_right_side:
                    indx = neighboursAtCorner + targetWidth + neighboursAtCorner / 2;
                    if (neighboursAtCorner > 1)
                    {
                        Point cellNeigbour = new Point();
                        GridExtensions.indxToCell(ref cellNeigbour, pointMTDs[indx].normalizedIndx + targetCellIndx, Constants.BATTLE_MAP_GRID_SPACE);
                        if (entityCell.x >= cellNeigbour.x && entityCell.y <= cellNeigbour.y)
                        {
                            break;
                        }
                        else if (entityCell.x >= cellNeigbour.x && entityCell.y > cellNeigbour.y)
                        {
                            indx += (entityCell.y - cellNeigbour.y);
                        }
                        else
                        {
                            indx -= cellNeigbour.x - entityCell.x;
                        }
                    }
                    break;
                case Side.top_left_side:
                    indx = neighboursAtCorner + targetWidth + neighboursAtCorner + targetHeight + neighboursAtCorner + targetWidth + neighboursAtCorner / 2;
                    if (neighboursAtCorner > 1)
                    {
                        Point cellNeigbour = new Point();
                        GridExtensions.indxToCell(ref cellNeigbour, pointMTDs[indx].normalizedIndx + targetCellIndx, Constants.BATTLE_MAP_GRID_SPACE);
                        if (entityCell.x <= cellNeigbour.x && entityCell.y >= cellNeigbour.y)
                        {
                            break;
                        }
                        else if (entityCell.x >= cellNeigbour.x && entityCell.y >= cellNeigbour.y)
                        {
                            indx -= (entityCell.x - cellNeigbour.x) + 1;
                        }
                        else
                        {
                            indx += (cellNeigbour.y - entityCell.y) + 1;
                        }
                    }
                    break;
                case Side.top_right_side:
                    indx = neighboursAtCorner + targetWidth + neighboursAtCorner + targetHeight + neighboursAtCorner / 2;
                    if (neighboursAtCorner > 1)
                    {
                        Point cellNeigbour = new Point();
                        GridExtensions.indxToCell(ref cellNeigbour, pointMTDs[indx].normalizedIndx + targetCellIndx, Constants.BATTLE_MAP_GRID_SPACE);
                        if (entityCell.x >= cellNeigbour.x && entityCell.y >= cellNeigbour.y)
                        {
                            break;
                        }
                        else if (entityCell.x >= cellNeigbour.x && entityCell.y < cellNeigbour.y)
                        {
                            indx -= cellNeigbour.y - entityCell.y;
                        }
                        else
                        {
                            indx += cellNeigbour.x - entityCell.x;
                        }
                    }
                    break;
            }
            int pointsCount = pointMTDs.Count;
            // Out-of-range results in either direction are clamped to the last point. For example,
            // with 16 points an index of 16 or -1 both become 15.
            if (indx < 0)
            {
                indx = pointsCount - 1;
            }
            else if (indx >= pointsCount)
            {
                indx = pointsCount - 1;
            }
            return indx;

        }

        /// <summary>
        /// Writes the spot's battle-map cell into cell even when the spot is rejected; callers read
        /// it only after true. A spot passes only when three things hold: its state is STATE_EMPTY,
        /// every side bit it carries is inside conditionSide, and, with emptyForPuppet set, the
        /// eWidth by eHeight block at that cell is unobstructed.
        /// </summary>
        public bool validSpotForPuppet(ref Point cell, Grid grid, PointMetadata pointMTD, Dictionary<int, PointProperties> entityPointStates, int targetCellIndx, Side conditionSide, bool emptyForPuppet, int eWidth, int eHeight)
        {
            GridExtensions.indxToCell(ref cell, pointMTD.normalizedIndx + targetCellIndx, Constants.BATTLE_MAP_GRID_SPACE);
            bool validSpot =
                entityPointStates[pointMTD.normalizedIndx].state == PointProperties.STATE_EMPTY
                && (Side)((Int16)pointMTD.side & (Int16)conditionSide) == pointMTD.side
                && (!emptyForPuppet || !grid.areCellsObstructed(cell.x, cell.y, eWidth, eHeight, TID.ANY));
            return validSpot;
        }

        /// <summary>
        /// True when the empty_for_puppet bit is set, whatever side bits share the same value.
        /// </summary>
        public static bool isEmptyForPuppet(ConditionFilter emptyForPuppet)
        {
            return (emptyForPuppet & ConditionFilter.empty_for_puppet) == ConditionFilter.empty_for_puppet;
        }
    }
}
