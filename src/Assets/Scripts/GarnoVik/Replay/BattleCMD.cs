namespace GarnoVik.Replay
{
    // One player command of a battle: which attack item was used, where and when.
    public class BattleCMD
    {
        public int atkItemIndx;
        public Point cell;
        public double timeStamp;
    }
}
