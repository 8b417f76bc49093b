/*
 * One candidate spot: a byte id, a flat index relative to the target's cell, and its side.
 */
using System;
using UnityEngine;

namespace GarnoVik.Ai.TPS
{
    public class PointMetadata
    {
        public Byte pointID;
        public Int32 normalizedIndx;
        public Side side;

        public PointMetadata(Byte pointID, Int32 pointIndx, Side side)
        {
            this.pointID = pointID;
            this.normalizedIndx = pointIndx;
            this.side = side;
        }
    }
}
