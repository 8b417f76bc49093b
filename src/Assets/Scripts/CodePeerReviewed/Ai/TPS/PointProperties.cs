/*
 * Per-spot state (empty, claimed or occupied), plus a wall flag and the wall building.
 */
using System;
using UnityEngine;

namespace GarnoVik.Ai.TPS
{
    public class PointProperties
    {
        public const Byte STATE_EMPTY = 0;
        public const Byte STATE_CLAIMED = 1;
        public const Byte STATE_OCCUPIED = 2;

        public Byte state;
        public Boolean wallPoint;
        public Building wall;
    }
}
