/// <summary>
/// Data record for one captured PVE target and its timestamps.
/// </summary>
public class CaptureInfo
{
    public string PVEId;
    public TID PVEType;
    public Point PVEPos;
    public int PVELvl;
    public double timeCaptured;
    public double lastProcessTime;
    public CaptureInfo()
    {

    }
}
