/*
 * Wraps a touch delegate with a swallow flag and a list of the touches it has claimed, with claims
 * matched by finger id rather than by the Touch value.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetedTouchHandler : TouchHandler
{
    private bool bSwallowsTouches = false;
    /// <summary>
    /// Claimed touches held by this handler; a touch is looked up only by its fingerId, so two
    /// Touch values from different frames of the same finger count as one claim.
    /// </summary>
    private IList<Touch> claimedTouches = new List<Touch>();

    public TargetedTouchHandler()
    {
    }

    public bool isSwallowsTouches()
    {
        return bSwallowsTouches;
    }

    public void setSwallowsTouches(bool bSwallowsTouches)
    {
        this.bSwallowsTouches = bSwallowsTouches;
    }

    public IList<Touch> getClaimedTouches()
    {
        return claimedTouches;
    }

    public bool claimedTouchesContainsTouch(Touch touch)
    {
        for (int i = 0; i < claimedTouches.Count; i++)
        {
            if (claimedTouches[i].fingerId == touch.fingerId)
            {
                return true;
            }
        }

        return false;
    }

    // removes the claimed touches with the same finger id
    public void claimedTouchesRemoveTouch(Touch touch)
    {
        // Each entry whose fingerId matches is removed with RemoveAt, which shifts later entries
        // down by one.
        for (int i = 0; i < claimedTouches.Count; i++)
        {
            if (claimedTouches[i].fingerId == touch.fingerId)
            {
                claimedTouches.RemoveAt(i);
            }
        }
    }

    // Returns a new handler bound to the given delegate
    public static TargetedTouchHandler handlerWithDelegate(ITouchDelegate pDelegate, int nPriority, bool bSwallow)
    {
        TargetedTouchHandler pHandler = new TargetedTouchHandler();
        pHandler.initWithDelegate(pDelegate, nPriority, bSwallow);

        return pHandler;
    }

    // Initializes an instance of TargetedTouchHandler
    private bool initWithDelegate(ITouchDelegate pDelegate, int nPriority, bool bSwallow)
    {
        // The two-argument call resolves to the TouchHandler initializer; only if it succeeds are
        // the claim list replaced and the swallow flag stored.
        if (initWithDelegate(pDelegate, nPriority))
        {
            claimedTouches = new List<Touch>();

            bSwallowsTouches = bSwallow;

            return true;
        }

        return false;
    }
}
