/// <summary>
/// Adapts a Battle delegate to a timer completion, invoking it only when it is set and its target's
/// text is not "null".
/// </summary>
public class InvokeTimeFinish : TimePlanner.ITimePlannerComplete
{
	private Building _building;

	public InvokeTimeFinish (Battle functionToCall)
	{
		_functionToCall = functionToCall;
	}

	public event Battle _functionToCall;

	#region ITimePlannerComplete

	public void onTimeComplete ()
	{
		if (_functionToCall != null && _functionToCall.Target.ToString().CompareTo("null") != 0)
		{
			_functionToCall();
		}
	}

	#endregion
}
