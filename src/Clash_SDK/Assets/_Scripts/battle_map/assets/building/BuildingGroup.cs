/*
 * Holds buildings without duplicates and finds the first one, in insertion order, that has enough
 * free housing space.
 */
using System;
using System.Collections.Generic;
 
 

public class BuildingGroup {
	
	private IList<Building> buildings;
	
	public BuildingGroup() {
		buildings = new List<Building>();
	}
	
	public void addBuilding(Building b) {
		if (!buildings.Contains(b))
			buildings.Add(b);
	}
	
	public void removeBuilding(Building b) {
		buildings.Remove(b);
	}
	
	public int getNextAvaliable() {
		return buildings.Count;
	}
	
	public bool canHoldHousingSpace(int hs) {
		return !(indxOfFirstBuildingWithHS(hs) == -1);
	}
	
	public Building getBuildingCanHoldHS(int hs) {
		int indx = indxOfFirstBuildingWithHS(hs);
		if (indx == -1)
			return null;
		
		return buildings[indx];
	}
	
	private int indxOfFirstBuildingWithHS(int hs) {
		int avaHousing = 0;
		for(int i = 0; i<buildings.Count;i++){
			// Every building in the group must be a HousingSpaceHolder, or this cast throws.
			// Example: free spaces 2, 5 and 8 with hs 4 give index 1.
			HousingSpaceHolder hsh = (HousingSpaceHolder)buildings[i];
			avaHousing = hsh.getHousingSpaceAvaliable();
			
			if (avaHousing >= hs)
				return i;
		}
		
		return -1;
	}
	
	public void clear() {
		buildings.Clear();
	}
}
