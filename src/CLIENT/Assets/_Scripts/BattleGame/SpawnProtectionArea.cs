// Game class (battle map): the coloured squares over the hierarchical cells where the attacker may not deploy troops.
using System.Collections.Generic;
using UnityEngine;

public class SpawnProtectionArea : MonoBehaviour
{
    public static Color red = new Color(1f, 0f, 0f, 0.5f);
    /// <summary>
    /// Fully transparent is the starting permanentColor, so squares are invisible until painted.
    /// </summary>
    static readonly Color transparent = new Color(1f, 1f, 1f, 0f);
    const float RED_FLASH_SECONDS = 1f;

    private List<Point> protectedCells = new List<Point>();
    private HashSet<Point> permanentCells = new HashSet<Point>();
    private List<SpriteRenderer> renderers = new List<SpriteRenderer>();
    private SquareSpawnProtectionAreaFactory factory = new SquareSpawnProtectionAreaFactory();
    /// <summary>
    /// The colour the squares return to after a red flash or the first deployment. It is changed
    /// only by permanentPaint.
    /// </summary>
    private Color permanentColor = transparent;
    private bool firstSpawnDone;
    private bool keepRedAfterSpawn;
    private float redTimeLeft;

    public void addPermanentProtection(Point hrchCell)
    {
        permanentCells.Add(hrchCell);
    }

    public bool isPermanentProtection(Point hrchCell)
    {
        return permanentCells.Contains(hrchCell);
    }

    public bool isProtectionAtGrid(Point hrchCell)
    {
        return protectedCells.Contains(hrchCell);
    }

    public bool removePermanentProtection(Point hrchCell)
    {
        return permanentCells.Remove(hrchCell);
    }

    // Collects the protected hierarchical cells of the battle map (the grid's and the permanent ones).
    public void recreateGrid(BattleMap battleMap)
    {
        // Collects cells from the map's protection grid plus the permanent cells. The second loop
        // adds permanent cells lying outside the grid's rows and columns. Both loops use linear
        // Contains on a list.
        protectedCells.Clear();
        Grid grid = battleMap.map.spawnProtecAreaGrid;
        for (int y = 0; y < grid.nRows; y++)
        {
            for (int x = 0; x < grid.nCols; x++)
            {
                Point cell = new Point(x, y);
                if (battleMap.map.isSpawnProtectionArea(cell) || permanentCells.Contains(cell))
                {
                    protectedCells.Add(cell);
                }
            }
        }
        foreach (Point cell in permanentCells)
        {
            if (!protectedCells.Contains(cell))
            {
                protectedCells.Add(cell);
            }
        }
        // Resetting this means the next deployment is treated as the first one again.
        firstSpawnDone = false;
    }

    /// <summary>
    /// Call after recreateGrid. Destroys the old squares and creates one square per protected cell,
    /// painted in permanentColor.
    /// </summary>
    public void recreateSpriteRenderers()
    {
        destroyRenderers();
        for (int i = 0; i < protectedCells.Count; i++)
        {
            SpriteRenderer r = factory.createSquareProtection(transform, protectedCells[i].x, protectedCells[i].y);
            r.color = permanentColor;
            renderers.Add(r);
        }
    }

    /// <summary>
    /// paint is temporary: permanentColor stays as it was, and later resets go back to it.
    /// </summary>
    public void paint(Color color)
    {
        for (int i = 0; i < renderers.Count; i++)
        {
            renderers[i].color = color;
        }
    }

    public void permanentPaint(Color color)
    {
        permanentColor = color;
        paint(color);
    }

    // Shows the area in red; keepAfterFirstSpawn leaves it red once troops are deployed.
    public void paintRed(bool keepAfterFirstSpawn)
    {
        keepRedAfterSpawn = keepAfterFirstSpawn;
        paint(red);
    }

    /// <summary>
    /// Shows red for RED_FLASH_SECONDS. Update reverts the colour only once the first deployment
    /// has happened and red is not being kept, so before the first deployment the red stays.
    /// </summary>
    public void paintRedIfSpawnInProcArea()
    {
        paint(red);
        redTimeLeft = RED_FLASH_SECONDS;
    }

    public void paintTransparentAfterFirstSpawn()
    {
        // Only the first call can repaint. Later calls just keep the flag set.
        if (!firstSpawnDone && !keepRedAfterSpawn)
        {
            paint(permanentColor);
        }
        firstSpawnDone = true;
    }

    void Update()
    {
        if (redTimeLeft > 0f)
        {
            redTimeLeft -= Time.deltaTime;
            // For example, with 1 second set, frames of 0.4 s leave 0.6, then 0.2, then -0.2, and
            // only that third frame repaints.
            if (redTimeLeft <= 0f && firstSpawnDone && !keepRedAfterSpawn)
            {
                paint(permanentColor);
            }
        }
    }

    private void destroyRenderers()
    {
        for (int i = 0; i < renderers.Count; i++)
        {
            // Unity objects that were already destroyed compare equal to null, so they are
            // skipped.
            if (renderers[i] != null)
            {
                Destroy(renderers[i].gameObject);
            }
        }
        renderers.Clear();
    }

    /// <summary>
    /// Permanent cells and permanentColor are kept, so they still apply after the next
    /// recreateGrid.
    /// </summary>
    public void clear()
    {
        destroyRenderers();
        protectedCells.Clear();
        firstSpawnDone = false;
        keepRedAfterSpawn = false;
        redTimeLeft = 0f;
    }
}
