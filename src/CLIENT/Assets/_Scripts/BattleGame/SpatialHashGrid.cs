// Game class (battle map): buckets units by world position so a unit only checks collisions with the units near it.
using System.Collections.Generic;
using UnityEngine;

public class SpatialHashGrid
{
    private int numCells;
    private float cellSize;
    private float collisionRadius;
    private Vector2 lowerLeft;
    private List<Unit>[] buckets;
    /// <summary>
    /// Records each unit's current bucket, so update and remove find the unit without searching the
    /// buckets.
    /// </summary>
    private Dictionary<Unit, int> unitBucket = new Dictionary<Unit, int>();
    /// <summary>
    /// One list is reused for every query result, so a caller must copy it before querying again.
    /// </summary>
    private List<Unit> colliders = new List<Unit>();

    // numCells x numCells buckets covering a square of halfSize around center; neighbours are looked for within collisionRadius.
    public SpatialHashGrid(int numCells, float halfSize, float collisionRadius, Vector2 center)
    {
        this.numCells = numCells;
        // For example, halfSize 10 with numCells 4 gives cells 5 units wide, covering center-10 to
        // center+10 on each axis.
        this.cellSize = 2f * halfSize / numCells;
        this.collisionRadius = collisionRadius;
        this.lowerLeft = center - new Vector2(halfSize, halfSize);
        buckets = new List<Unit>[numCells * numCells];
        for (int i = 0; i < buckets.Length; i++)
        {
            buckets[i] = new List<Unit>();
        }
    }

    private int cellOf(float v, float origin)
    {
        // Positions outside the square are clamped into the edge cells. With the numbers above, an
        // offset of 23 floors to cell 4 and is clamped to 3.
        return Mathf.Clamp(Mathf.FloorToInt((v - origin) / cellSize), 0, numCells - 1);
    }

    private int bucketOf(Vector2 pos)
    {
        // Buckets are stored row by row, at index row * numCells + column.
        return cellOf(pos.y, lowerLeft.y) * numCells + cellOf(pos.x, lowerLeft.x);
    }

    public void update(Unit unit)
    {
        int bucket = bucketOf(unit.getPos());
        int old;
        // The first call for a unit inserts it; later calls move it only when its bucket changed.
        // A unit is found by queries only from the bucket recorded at its last update.
        if (unitBucket.TryGetValue(unit, out old))
        {
            if (old == bucket)
            {
                return;
            }
            buckets[old].Remove(unit);
        }
        buckets[bucket].Add(unit);
        unitBucket[unit] = bucket;
    }

    public void remove(Unit unit)
    {
        int old;
        if (unitBucket.TryGetValue(unit, out old))
        {
            buckets[old].Remove(unit);
            unitBucket.Remove(unit);
        }
    }

    // The units other than owner standing within the collision radius of worldPos (the list is reused by the next call).
    public IList<Unit> getUnitColliders(Vector2 worldPos, Unit owner)
    {
        colliders.Clear();
        // Every cell touched by the square of side 2 * collisionRadius around worldPos is scanned,
        // and the distance test below then keeps only the units inside the circle.
        int minX = cellOf(worldPos.x - collisionRadius, lowerLeft.x), maxX = cellOf(worldPos.x + collisionRadius, lowerLeft.x);
        int minY = cellOf(worldPos.y - collisionRadius, lowerLeft.y), maxY = cellOf(worldPos.y + collisionRadius, lowerLeft.y);
        float radiusSq = collisionRadius * collisionRadius;
        for (int y = minY; y <= maxY; y++)
        {
            for (int x = minX; x <= maxX; x++)
            {
                List<Unit> bucket = buckets[y * numCells + x];
                for (int i = 0; i < bucket.Count; i++)
                {
                    // The owner is excluded by reference. Distance uses each unit's current
                    // getPos, not the position it had when bucketed.
                    if (bucket[i] != owner && (bucket[i].getPos() - worldPos).sqrMagnitude <= radiusSq)
                    {
                        colliders.Add(bucket[i]);
                    }
                }
            }
        }
        return colliders;
    }

    public void clear()
    {
        for (int i = 0; i < buckets.Length; i++)
        {
            buckets[i].Clear();
        }
        unitBucket.Clear();
        colliders.Clear();
    }
}
