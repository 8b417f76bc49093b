/*
 * On a single-finger release that is neither a camera pan nor a building drag, looks for a caravan
 * under the pointer and hands the click to the main player's caravan manager. A raycast on the
 * Caravan layer decides first; otherwise the manager runs a distance check around the touch's
 * world position. Press and move events are never consumed.
 */
using GarnoVik.Game;
using UnityEngine;

public class TouchOnCaravan : TouchDelegate
{
    /// <summary>
    /// World-space detection radius; it is squared before being passed on, so 2 becomes 4.
    /// </summary>
    public float _distanceToDetect;

    public TouchOnCaravan()
        : base()
    {

    }


    public override bool onTouchBegan(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        return false;
    }
    public override bool onTouchMoved(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        return false;
    }
    public override bool onTouchReleased(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        bool releaseInside = false;
        if (numberTouches == 1 && state != TouchController.TouchState.MOVING && state != TouchController.TouchState.MOVING_BUILDING)
        {
            // The raycast takes Input.mousePosition, while the fallback uses touch[0].position.
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, 20, 1 << LayerMask.NameToLayer("Caravan"));

            if (hit.collider != null)
            {
                Caravan caravan = hit.transform.GetComponentInParent<Caravan>();
                DataPersistent.Instance.getMainPlayer().getCaravanM().clickInCaravan(caravan);
                releaseInside = true;
            }
            else
            {
                Vector3 worldPos = Camera.main.ScreenToWorldPoint(touch[0].position);
                if (DataPersistent.Instance.getMainPlayer().getCaravanM() != null)
                {
                    // True only when clickInAnyCaravan reports a caravan within the squared
                    // radius.
                    releaseInside |= DataPersistent.Instance.getMainPlayer().getCaravanM().clickInAnyCaravan(worldPos, _distanceToDetect * _distanceToDetect);
                }
            }
        }
       return releaseInside;
    }
}
