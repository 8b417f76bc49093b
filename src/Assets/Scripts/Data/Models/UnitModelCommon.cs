// The part of UnitModel that answers ICommonModel, ICommonEffectModel and IUnitTransform from the unit's own fields.
using UnityEngine;

public partial class UnitModel
{
    #region ICommonModel implementation

    // A unit is bought by training it.
    public int getCost()
    {
        return TrainingCost;
    }

    // Training takes a single resource.
    public int getCost2()
    {
        return 0;
    }

    public string getBuildResource()
    {
        return TrainingResource;
    }

    public string getBuildResource2()
    {
        return string.Empty;
    }

    public string getExportName()
    {
        return IconExportName;
    }

    public string getExportNameDestroyed()
    {
        return string.Empty;
    }

    public Point getTotalSize()
    {
        return new Point(Width, Height);
    }

    public Point getBlockSize()
    {
        return new Point(Width, Height);
    }

    // Units are not removed over time like obstacles.
    public int getTotalRemoveInSec()
    {
        return 0;
    }

    public int getMinRange()
    {
        return 0;
    }

    // Units never block the cells they stand on.
    public bool isPassable()
    {
        return true;
    }

    // A unit stays until it dies.
    public float getDuration()
    {
        return 0;
    }

    #endregion

    #region ICommonEffectModel implementation

    public string getPickUpEffect()
    {
        return string.Empty;
    }

    public string getPlacingEffect()
    {
        return DeployEffect;
    }

    public string getAppearEffect()
    {
        return DeployEffect;
    }

    public string getDestroyEffect()
    {
        return DieEffect;
    }

    public string getTravelingEffect()
    {
        return string.Empty;
    }

    #endregion

    #region IUnitTransform implementation

    // Turning into a plain unit model has no time limit.
    public float getTransfDuration()
    {
        return 0;
    }

    public int getMaxUnits()
    {
        return 1;
    }

    #endregion
}
