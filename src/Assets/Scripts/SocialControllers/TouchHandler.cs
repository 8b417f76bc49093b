// What the touch dispatcher keeps of one listener: the delegate the touches go to and its priority (lower goes first).
public class TouchHandler
{
    protected ITouchDelegate touchDelegate;
    protected int priority;

    protected bool initWithDelegate(ITouchDelegate pDelegate, int nPriority)
    {
        if (pDelegate == null)
        {
            return false;
        }
        touchDelegate = pDelegate;
        priority = nPriority;
        return true;
    }
}
