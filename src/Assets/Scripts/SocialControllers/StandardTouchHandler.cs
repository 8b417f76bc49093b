using UnityEngine;

public class StandardTouchHandler : TouchHandler
{
    public StandardTouchHandler()
    {
    }

    // Returns a new handler bound to the given delegate
    public static StandardTouchHandler handlerWithDelegate(ITouchDelegate pDelegate, int nPriority)
    {
        StandardTouchHandler pHandler = new StandardTouchHandler();
        pHandler.initWithDelegate(pDelegate, nPriority);

        return pHandler;
    }

    // Initializes an instance of StandardTouchHandler
    private bool initWithDelegate(ITouchDelegate pDelegate, int nPriority)
    {
        if (base.initWithDelegate(pDelegate, nPriority))
        {
            return true;
        }
        return false;
    }
}
