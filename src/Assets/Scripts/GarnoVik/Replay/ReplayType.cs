namespace GarnoVik.Replay
{
	// Written into a short replay's state field ("s"): a defence replay reaches its defender as an alert.
	public enum ReplayType
	{
		DefenseReplay = (int)ReplayLog.State.Alert,
	}
}
