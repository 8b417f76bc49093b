/*
 * Builds candidate point lists and projectile Bezier curves. generatePointMTD fetches a ready
 * normalized list from PointDb using the query's range and the two widths.
 * generateNormalizedPointMTDs builds such a list from the grid and stores each point relative to
 * the target's cell. generateBezierCurve places two raised control points and then fills in the
 * curve's approximate length and start angle.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using UnityEngine;

namespace GarnoVik.Ai.TPS
{
    public class Generator
    {
        public PointDb pointDb;
        public QueryLibrary queryLibrary;

        public Generator(PointDb pointDb, QueryLibrary queryLibrary)
        {
            this.pointDb = pointDb;
            this.queryLibrary = queryLibrary;
        }

        public void init()
        {
            
        }

        public List<PointMetadata> generatePointMTD(Query query)
        {
            // The float range is truncated toward zero, so 2.9 becomes 2. The key must be present.
            // Heights play no part in the lookup.
            Int32 range = (int)query.genericFloatDic["attack_range_spots_from_attentionTarget"];
            Int32 ownerSize = query.entityRequester.cellsCollW;
            Int32 targetSize = query.entityTarget.cellsCollW;
            return pointDb.retrieveNormalizedPointMTDs(ownerSize, range, targetSize);
        }

        /// <summary>
        /// A range of 0 or less trips the assert; if execution continues, it takes the getEllipseOf
        /// branch.
        /// </summary>
        private List<PointMetadata> generatePointMTDs(Grid grid, Point lowerLeftCell, int targetWidth, int targetHeight, int ownerRange, int ownerWidth, int ownerHeight)
        {
            DebugUtils.Assert(ownerRange >= 1, "generatePointIndexes::invalidRange: " + ownerRange);
            List<PointMetadata> pointIndxes = null;
            if (ownerRange == 1)
            {
                pointIndxes = grid.getNeighboursOf(lowerLeftCell, targetWidth, targetHeight, ownerWidth, ownerHeight, true, 30);
            }
            else
            {
                pointIndxes = grid.getEllipseOf(lowerLeftCell, targetWidth, targetHeight, ownerWidth, ownerHeight, ownerRange);
            }
            return pointIndxes;
        }

        /// <summary>
        /// Subtracts the target's lower-left flat index, y*nCols + x, from each point. For example,
        /// a target at (4,2) on a 10-column grid gives 24, so a point at 13 is stored as -11. A
        /// null grid result gives an empty list.
        /// </summary>
        public List<PointMetadata> generateNormalizedPointMTDs(Grid grid, Point lowerLeftCell, int targetWidth, int targetHeight, int ownerRange, int ownerWidth, int ownerHeight)
        {
            DebugUtils.Assert(ownerRange >= 1, "generatePointIndexes::invalidRange: " + ownerRange);
            List<PointMetadata> pointMTDs = this.generatePointMTDs(grid, lowerLeftCell, targetWidth, targetHeight, ownerRange, ownerWidth, ownerHeight);
            List<PointMetadata> normalizedpointMTDs = new List<PointMetadata>();
            if (pointMTDs != null)
            {
                // The first point Indx Subscription
                Int32 targetCellIndex = lowerLeftCell.y * grid.nCols + lowerLeftCell.x;
                for (int i = 0; i < pointMTDs.Count; i++)
                {
                    // The PointMetadata objects are changed in place, not copied, and the returned
                    // list holds those same objects.
                    pointMTDs[i].normalizedIndx -= targetCellIndex;
                    normalizedpointMTDs.Add(pointMTDs[i]);
                }
            }
            return normalizedpointMTDs;
        }

        /// <summary>
        /// Control points sit at one and two thirds of the line from startPos to endPos, both
        /// raised in y by mod. mod is the distance measured in units of maxTiles tiles per axis.
        /// For example, with 32-unit tiles and maxTiles 6, a flat 192-unit shot gives mod of about
        /// 1, which is then multiplied by a non-zero HeightMult.
        /// </summary>
        public CCBezierConfig generateBezierCurve(ProjectileModel projModel, Vector2 startPos, Vector2 endPos, GridSpace gridSpace,
            float maxTiles = 6f, int lenPoints = 2)
        {
            Vector2 totalDiffPos = endPos - startPos;
            Vector2 third1diffPos = startPos + totalDiffPos / 3f;
            Vector2 third2diffPos = startPos + (totalDiffPos / 3f) * 2f;
            float xInv = 1f / gridSpace.tileSizeX;
            float yInv = 1f / gridSpace.tileSizeY;
            float xMaxRange = (maxTiles / xInv);
            float yMaxRange = (maxTiles / yInv);
            float modx = totalDiffPos.x / xMaxRange;
            float mody = totalDiffPos.y / yMaxRange;
            float mod = global::Utils.fastSqrt(modx * modx + mody * mody);
            if (projModel.HeightMult != 0f)
            {
                mod *= projModel.HeightMult;
            }
            CCBezierConfig cCBezierConfig = new CCBezierConfig();
            cCBezierConfig.ControlPoint1 = new Vector2(third1diffPos.x, third1diffPos.y + mod);
            cCBezierConfig.ControlPoint2 = new Vector2(third2diffPos.x, third2diffPos.y + mod);
            cCBezierConfig.EndPosition = endPos;
            // Length and start angle are derived from the finished config, so the control points
            // and end must be set before these calls.
            cCBezierConfig.nPointsLen = getBezierCurveLength(cCBezierConfig, lenPoints);
            cCBezierConfig.startAngleD = getBezierStartAngleD(cCBezierConfig);
            return cCBezierConfig;
        }

        /// <summary>
        /// Approximates arc length as a sum of straight chords between samples taken every
        /// 1/nPoints of t, with the curve's start at the origin.
        /// </summary>
        private float getBezierCurveLength(CCBezierConfig bezConfig, int nPoints = 2)
        {
            Vector2 point1 = new Vector2();
            Vector2 point2 = new Vector2();
            Vector2 tmpPoint = new Vector2();
            float step = (1f / (float)nPoints);
            float bezLenApprox = 0f;
            float until = 1.0f + step;
            float i = 0.0f;
            while (i <= until)
            {
                float x = 0;
                float cx = bezConfig.ControlPoint1.x;
                float dx = bezConfig.ControlPoint2.x;
                float ex = bezConfig.EndPosition.x;
                float y = 0;
                float cy = bezConfig.ControlPoint1.y;
                float dy = bezConfig.ControlPoint2.y;
                float ey = bezConfig.EndPosition.y;
                float _bx = (CCBezierBy.bezierat(x, cx, dx, ex, i));
                float _by = (CCBezierBy.bezierat(y, cy, dy, ey, i));
                point1.Set(tmpPoint.x + _bx, tmpPoint.y + _by);
                bezLenApprox += Vector2Utils.fastMagnitude(point2.x, point2.y, point1.x, point1.y);
                point2 = point1;
                i += step;
            }
            return bezLenApprox;
        }

        /// <summary>
        /// Samples t = 0.05 with the start at the origin and converts Atan2 from radians to
        /// degrees, folding negative angles into 0 to 360. For example, a sample at (-1,-1) gives
        /// -135, which is returned as 225.
        /// </summary>
        private float getBezierStartAngleD(CCBezierConfig bezConfig)
        {
            float x = 0;
            float cx = bezConfig.ControlPoint1.x;
            float dx = bezConfig.ControlPoint2.x;
            float ex = bezConfig.EndPosition.x;
            float y = 0;
            float cy = bezConfig.ControlPoint1.y;
            float dy = bezConfig.ControlPoint2.y;
            float ey = bezConfig.EndPosition.y;
            float _bx = CCBezierBy.bezierat(x, cx, dx, ex, 0.05f);
            float _by = CCBezierBy.bezierat(y, cy, dy, ey, 0.05f);
            float angleRad = Mathf.Atan2(_by, _bx);
            float angleD = angleRad * 57.295f;
            if (angleD < 0)
            {
                angleD += 360;
            }
            return angleD;
        }
    }
}
