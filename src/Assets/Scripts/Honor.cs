/*
 * Tracks honor points and a 16-bit mask of collected gem packs, using one bit per gem index.
 * Collecting a pack sets its bit and then reports the matching honor index to the server with
 * CMD.CollectHonor. HonorModel converts between the two index spaces.
 */
using UnityEngine;
using GarnoVik.Game;

public class Honor
{
    private short gemsCollectables; // each 8 bits indicates whether a gem was collected by the player
    private int points;

    public Honor()
    { 
    }

    public void setHonor(int points, short gemsCollectables)
    {
        this.points = points;
        this.gemsCollectables = gemsCollectables;
    }

    public int getPoints()
    {
        return this.points;
    }

    public bool isUnlock(HonorModel honorModel)
    {
        // A model is unlocked once points reach its threshold, so 100 points unlock a model that
        // needs 100.
        return (this.points >= honorModel.Points); 
    }

    public bool isGemsPackCollected(int gemsIndx)
    {
        short gemsMask = gemsIndxToMask(gemsIndx);       
        return ((this.gemsCollectables & gemsMask) == gemsMask);        
    }

    public bool isGemsPackCollectedHonorIndx(int honorIndx)
    {
        int gemsIndx = HonorModel.honorToGemsIndx(honorIndx);
        return this.isGemsPackCollected(gemsIndx);
    }

    public void collectGemsPackAtGemsIndx(int gemsIndx)
    {
        short gemsMask = gemsIndxToMask(gemsIndx);       
        this.gemsCollectables |= gemsMask;        

        this.collectHonor(HonorModel.gemsToHonorIndx(gemsIndx));
    }

    public void collectGemsPackAtHonorIndx(int honorIndx)
    {
        int gemsIndx = HonorModel.honorToGemsIndx(honorIndx);
        short gemsMask = gemsIndxToMask(gemsIndx);       
        this.gemsCollectables |= gemsMask;        

        this.collectHonor(honorIndx);
    }

    private short gemsIndxToMask(int gemsIndx)
    {
        // For example, gemsIndx 3 gives mask 8. Index 15 gives a negative short that still tests
        // correctly, while indices 16 to 31 give 0, which isGemsPackCollected reports as
        // collected.
        return (short)(1 << gemsIndx);
    }

    private void collectHonor(int honorIndx)
    {
        // Notify the server that there is an HONOR NODE RELEASED
        Client.sendCmd(CMD.CollectHonor, this, honorIndx.ToString());
    }

    public short getCollectables()
    {
        return this.gemsCollectables;
    }
}
