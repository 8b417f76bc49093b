// Autotiler for environment groups (forest, water): gives each entity the border state that its same-kind neighbours call for.
using System.Collections.Generic;

public static class EntityProcessor
{
    // Which borders of its group an entity lies on; the named sides have no neighbour.
    public enum EntityState
    {
        /// <summary>
        /// None means the entity has no same-kind neighbour on any of its four sides.
        /// </summary>
        None,
        Middle,
        Top,
        Bottom,
        Left,
        Right,
        Top_Bottom,
        Left_Right,
        Top_U,
        Bottom_U,
        Left_U,
        Right_U,
        Top_Left_Corner,
        Top_Right_Corner,
        Bottom_Left_Corner,
        Bottom_Right_Corner,
        Top_Left_Diagonal_Corner,
        Top_Right_Diagonal_Corner,
        Bottom_Left_Diagonal_Corner,
        Bottom_Right_Diagonal_Corner,
        Top_Left_Point_Corner,
        Top_Right_Point_Corner,
        Bottom_Left_Point_Corner,
        Bottom_Right_Point_Corner
    }

    /// <summary>
    /// Works in two passes. The first indexes every entity of the given TID by its cell. The second
    /// classifies each one from its neighbours. If two entities share a cell, the later one wins
    /// the dictionary slot, but both are still classified.
    /// </summary>
    public static void processEntities(TID tid)
    {
        BattleMap battleMap = Singleton<BattleMap>.Instance;
        IList<EnvironmentEntity> all = battleMap.getEnvEntities();
        Dictionary<Point, EnvironmentEntity> byCell = new Dictionary<Point, EnvironmentEntity>();
        List<EnvironmentEntity> group = new List<EnvironmentEntity>();
        for (int i = 0; i < all.Count; i++)
        {
            if (all[i].envModel.TID == tid)
            {
                byCell[all[i].cell] = all[i];
                group.Add(all[i]);
            }
        }

        for (int i = 0; i < group.Count; i++)
        {
            EnvironmentEntity e = group[i];
            // Neighbours are looked up one footprint away, measured in the entity's own width and
            // height. For example, an entity of width 2 at cell (4,6) finds its right neighbour
            // only if some entity of this TID sits exactly at (6,6). Top is +h in y.
            int w = e.envModel.Width;
            int h = e.envModel.Height;
            Point c = e.cell;
            bool top = byCell.ContainsKey(c + new Point(0, h));
            bool bottom = byCell.ContainsKey(c + new Point(0, -h));
            bool left = byCell.ContainsKey(c + new Point(-w, 0));
            bool right = byCell.ContainsKey(c + new Point(w, 0));
            EntityState state = getState(top, bottom, left, right);
            // Middle comes back only when all four sides have neighbours. Only then can a missing
            // diagonal neighbour turn the entity into a point corner.
            if (state == EntityState.Middle)
            {
                state = getInnerCorner(byCell, c, w, h);
            }
            // changeEntityState is called only for entities whose state changed, so re-running the
            // pass leaves settled entities untouched.
            if (state != e.entityState)
            {
                battleMap.changeEntityState(state, e);
            }
        }
    }

    private static EntityState getState(bool top, bool bottom, bool left, bool right)
    {
        // The count of occupied sides picks the family of states, and the names describe the open
        // sides. With only a bottom neighbour, count is 1 and the result is Top_U (open at top,
        // left and right). With bottom and right, count is 2 and the result is Top_Left_Corner.
        // With all but top, count is 3 and the result is Top. A count of 4 falls out of the switch
        // to Middle.
        int count = (top ? 1 : 0) + (bottom ? 1 : 0) + (left ? 1 : 0) + (right ? 1 : 0);
        switch (count)
        {
            case 0:
                return EntityState.None;
            case 1:
                if (bottom) return EntityState.Top_U;
                if (top) return EntityState.Bottom_U;
                if (right) return EntityState.Left_U;
                return EntityState.Right_U;
            case 2:
                // Straight runs are tested before corners. Any two sides that are not opposite
                // fall through to one of the four corner states.
                if (top && bottom) return EntityState.Left_Right;
                if (left && right) return EntityState.Top_Bottom;
                if (bottom && right) return EntityState.Top_Left_Corner;
                if (bottom && left) return EntityState.Top_Right_Corner;
                if (top && right) return EntityState.Bottom_Left_Corner;
                return EntityState.Bottom_Right_Corner;
            case 3:
                if (!top) return EntityState.Top;
                if (!bottom) return EntityState.Bottom;
                if (!left) return EntityState.Left;
                return EntityState.Right;
        }
        return EntityState.Middle;
    }

    // Surrounded on all four sides: only a missing diagonal neighbour leaves a corner to show.
    private static EntityState getInnerCorner(Dictionary<Point, EnvironmentEntity> byCell, Point c, int w, int h)
    {
        // Diagonals are tested in the order top-left, top-right, bottom-left, bottom-right. When
        // several are missing, only the first of these is reported.
        if (!byCell.ContainsKey(c + new Point(-w, h))) return EntityState.Top_Left_Point_Corner;
        if (!byCell.ContainsKey(c + new Point(w, h))) return EntityState.Top_Right_Point_Corner;
        if (!byCell.ContainsKey(c + new Point(-w, -h))) return EntityState.Bottom_Left_Point_Corner;
        if (!byCell.ContainsKey(c + new Point(w, -h))) return EntityState.Bottom_Right_Point_Corner;
        return EntityState.Middle;
    }
}
