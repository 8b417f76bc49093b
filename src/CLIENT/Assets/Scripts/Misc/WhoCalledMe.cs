/*
 * Returns "Type->Method" for a stack frame. The default level 2 skips GetCaller and the method
 * that called it, so it names that method's caller.
 */
using System.Diagnostics;

public class WhoCalledMe
{
	public WhoCalledMe()
	{
	}
		
	public static string GetCaller(int level = 2)
	{
		var callingMethod = new StackTrace().GetFrame(level).GetMethod();
		var className = callingMethod.DeclaringType.FullName;
		var methodName = callingMethod.Name;
		return string.Format("{0}->{1}", className, methodName);
	}
	
	public void DoSomething()
	{
		GetCaller();
	}
}
