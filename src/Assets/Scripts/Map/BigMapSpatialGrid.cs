using UnityEngine;
using System.Collections.Generic;

// given a World space, insert and query how many objects are at that area
public class BigMapSpatialGrid 
{

	/// <summary>
	/// One node list per cell, indexed x + y * cellsPerRow. Dynamic and static lists are kept apart
	/// so the dynamic ones can be wiped alone.
	/// </summary>
	private List<BigMapGraphNode>[] dynamicCells;
	private List<BigMapGraphNode>[] staticCells;
	private int cellsPerRow;
	private int cellsPerCol;
	private float cellSize;
	private List<BigMapGraphNode> foundObjects;
	
	// Constructor 
	public BigMapSpatialGrid(float worldWidth, float worldHeight, float cellSize) {
		// Set cell size for this grid
		this.cellSize = cellSize;
		// Determine number of cells needed for each area
		this.cellsPerRow = (int)Mathf.Ceil(worldWidth / cellSize);
		// Ceil covers partial edge cells: a width of 1000 with cellSize 300 gives 4 cells per row.
		this.cellsPerCol = (int)Mathf.Ceil(worldHeight / cellSize);

		int cellCount = cellsPerRow * cellsPerCol;
		// Initialize grid spaces
		dynamicCells = new List<BigMapGraphNode>[cellCount];
		staticCells = new List<BigMapGraphNode>[cellCount];
		// Initialize cell lists
		for (int i = 0; i < cellCount; i++) {
			dynamicCells[i] = new List<BigMapGraphNode>();
			staticCells[i] = new List<BigMapGraphNode>();
		}

		// Initialize list of found objects
		foundObjects = new List<BigMapGraphNode>(10);
	}
	
	// Insert new, static game object into the spatial grid
	public void insertStaticObject(BigMapGraphNode obj) {
		int[] cellIds = getCellIds(obj);
		int i = 0;
		int index;

		// getCellIds yields up to four ids ending at the first -1; the i <= 3 bound stops after
		// four.
		while (i <= 3 && (index = cellIds[i++]) != -1) {
			staticCells[index].Add(obj);
		}
	}
	
	// Insert new, dynamic game object into the spatial grid
	public void insertDynamicObject(BigMapGraphNode obj) {
		int[] cellIds = getCellIds(obj);
		int i = 0;
		int index;
		
		while (i <= 3 && (index = cellIds[i++]) != -1) {
			dynamicCells[index].Add(obj);
		}
	}
	
	// Remove existing game object from the spatial grid
	public void removeObject(BigMapGraphNode obj) {
		int[] cellIds = getCellIds(obj);
		int i = 0;
		int index;
		while (i <= 3 && (index = cellIds[i++]) != -1) {
			// The object is removed from both kinds of list, whichever one it was inserted into.
			dynamicCells[index].Remove(obj);
			staticCells[index].Remove(obj);
		}
	}
	
	public void clearDynamicCells(BigMapGraphNode obj) 
	{
		// Clears every dynamic list; static lists are kept.
		int cellsLen = dynamicCells.Length;
		for(int i = 0; i < cellsLen; ++i)
			dynamicCells[i].Clear();
	}
	
	// Retrieves an unordered list of all objects in the grid cells of a game object
	public List<BigMapGraphNode> getPotentialColliders(BigMapGraphNode obj) 
	{
		
		// The returned list is reused and cleared by the next call, so copy it to keep it.
		// Contains stops duplicates from objects listed in several cells or in both lists. The
		// queried node itself is included if it was inserted.
		foundObjects.Clear();
		int[] cellIds = getCellIds(obj);
		
		int i = 0;
		int index;
		while (i <= 3 && (index = cellIds[i++]) != -1) 
		{
			int count = dynamicCells[index].Count;
			for (int j = 0; j < count; j++) 
			{
				BigMapGraphNode target = dynamicCells[index][j];
				if (!foundObjects.Contains(target))
				{
					foundObjects.Add(target);
				}
			}
			
			count = staticCells[index].Count;
			for (int j = 0; j < count; j++) {
				BigMapGraphNode target = staticCells[index][j];
				if (!foundObjects.Contains(target)) {
					foundObjects.Add(target);
				}
			}
		}

		return foundObjects;
	}

	/// <summary>
	/// Shared buffer: each getCellIds call overwrites the array returned by the previous one.
	/// </summary>
	private	int[] cellIds = new int[4];
	
	// Compute scattered neighboring cell indices if object has crossed bounds of its originating cell
	// Scattered indices look as follows when cell width/height = obj radius:
	// [0-left-up][1-right-up]
	// [3-left-down][2-right-down]
	public int[] getCellIds(BigMapGraphNode obj) {

		Vector2 pos = obj.getPos();
		int index0 = (int)Mathf.Floor(pos.x / cellSize);
		int index1 = (int)Mathf.Floor(pos.y / cellSize);

		// Both corner pairs come from the same position, so the object maps to one cell, or to -1
		// when it lies outside the grid.
		int index2 = (int)Mathf.Floor(pos.x / cellSize);
		int index3 = (int)Mathf.Floor(pos.y / cellSize);


		// Check to see if the object is totally within the bounds of one grid space
		if (index0 == index2 &&
			index1 == index3) 
		{
			// Negative positions floor to negative indices and also fall outside the grid.
			if (index0 >= 0 && index0 < cellsPerRow && index1 >= 0 && index1 < cellsPerCol) 
			{
				cellIds[0] = index0 + index1 * cellsPerRow;
			} 
			else 
			{
				cellIds[0] = -1; // is not in the grid
			}
			cellIds[1] = -1;
			cellIds[2] = -1;
			cellIds[3] = -1;
		} else if (index0 == index2) {
			int i = 0;
			if (index0 >= 0 && index0 < cellsPerRow) 
			{
				if(index1 >= 0 && index1 < cellsPerCol)
					cellIds[i++] = index0 + index1 * cellsPerRow; // cell ok
				if(index3 >= 0 && index3 < cellsPerCol)
					cellIds[i++] = index0 + index3 * cellsPerRow; // cell ok
			}
			while (i <= 3) 
			{
				cellIds[i++] = -1; // is not in the grid
			}
		} else if (index1 == index3) {
			int i = 0;
			if (index1 >= 0 && index1 < cellsPerCol) 
			{
				if (index0 >= 0 && index0 < cellsPerRow) 
					cellIds[i++] = index0 + index1 * cellsPerRow; // cell ok
				if (index2 >= 0 && index2 < cellsPerRow) 
					cellIds[i++] = index2 + index1 * cellsPerRow; // cell ok
			}
			while (i <= 3) 
			{
				cellIds[i++] = -1; // is not in the grid
			}
		} else 
		{
			
			int i = 0;
			
			int row0 = index1 * cellsPerRow;
			int row1 = index3 * cellsPerRow;

			if (index0 >= 0 && index0 < cellsPerRow && index1 >= 0 && index1 < cellsPerCol)  
				cellIds[i++] = index0 + row0; // cell ok
			
			if (index2 >= 0 && index2 < cellsPerRow && index1 >= 0 && index1 < cellsPerCol) 
				cellIds[i++] = index2 + row0; // cell ok
			
			if (index2 >= 0 && index2 < cellsPerRow && index3 >= 0 && index3 < cellsPerCol)  
				cellIds[i++] = index2 + row1; // cell ok
			
			if (index0 >= 0 && index0 < cellsPerRow && index3 >= 0 && index3 < cellsPerCol) 
				cellIds[i++] = index0 + row1; // cell ok

			while (i <= 3) cellIds[i++] = -1;
		}
		return cellIds;
	}
}
