/*
 * Holds per-sector generation settings loaded through BaseModel; the instance isOpen and isClosed
 * checks pass the row's TID to the static isOpen, and isClosed is its negation.
 */
using System;

[System.Serializable]
public class BigMapSectorModel : BaseModel<BigMapSectorModel> {
	
	#region PUBLIC DATA MEMBERS
	
	public string 	Name;
	public TID 		TID; 
	
	public int		EnvTypeGenSeed;
	public int		EnvCellGenSeed;
	public float 	EdgePerlingNoiseFreq;
	public float 	PerlingNoiseFreq;    
	
	#endregion //PUBLIC DATA MEMBERS
	
	
	#region METHODS
	
	public bool isOpen() 
	{
		return isOpen(TID);
	}
	
	public static bool isOpen(TID TID)
	{
		return false;
	}
	
	public bool isClosed(TID TID)
	{
		return !isOpen(TID);
	}
	
	public bool isClosed() 
	{
		return isClosed(TID);
	}
	
	#endregion //METHODS

}
