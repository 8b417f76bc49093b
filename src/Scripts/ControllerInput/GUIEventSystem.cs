/*
 * Replaces Unity's EventSystem with its own hit-testing of registered UI elements in screen space,
 * driven by an input source that calls onPressDown, then onPressMoving any number of times, then
 * onPressUp. Elements are registered through the add methods, each wrapped in a cached screen
 * rectangle with a depth value. On press down, the highest-depth element of each kind under the
 * point becomes current. Movement then turns into drag and scroll events or hold events, and
 * release sends click, pointer up/exit or end-drag and clears every current field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GUIEventSystem : MonoBehaviour
{
    /// <summary>
    /// Its GameObject is switched off in Awake while this system runs, and it is passed into every
    /// PointerEventData built here.
    /// </summary>
    public EventSystem _eventSys;

    /// <summary>
    /// Wraps one registered Transform and caches its RectTransform, its UIButton, UIScroll or
    /// GUIHoldElement, a depth value and a screen rectangle. lastPos keeps the position the
    /// rectangle was built from, so the lookups can rebuild it after the element moves.
    /// </summary>
    [Serializable]
    public class GUIEventSystemRectagle
    {
        public RectTransform rectTrans;
        public Rectangle rect;
        public Vector3 lastPos;
        public int depth;
        public UIButton button;
        public UIScroll scroll;
        public GUIHoldElement hold;
        public GUIEventSystemRectagle(Transform transform)
        {
            rectTrans = transform.GetComponent<RectTransform>();
            // A UIButton takes precedence: scroll and hold components are only looked up when the
            // transform has no button.
            button = transform.GetComponent<UIButton>();
            if (button == null)
            {
                scroll = transform.GetComponent<UIScroll>();
                if(hold == null)
                {
                    hold = transform.GetComponent<GUIHoldElement>();
                }
            }
            // Computed once at registration, so reparenting or reordering later does not update
            // it.
            depth = getDepth(transform);
            generateRect();
        }
        public void generateRect()
        {
            lastPos = rectTrans.position;

            var MinX = float.MaxValue;
            var MinY = float.MaxValue;

            var MaxX = float.MinValue;
            var MaxY = float.MinValue;

            Vector3[] corners = new Vector3[4];
            rectTrans.GetWorldCorners(corners);

            // A corner is only taken when both its coordinates pass, so each min or max pair comes
            // from a single corner. For unrotated corners (0,0),(0,10),(20,10),(20,0) this gives
            // min (0,0) and max (20,10).
            for (int i = 0; i < 4; i++)
            {
                if (MinX > corners[i].x && MinY > corners[i].y)
                {
                    MinX = corners[i].x;
                    MinY = corners[i].y;
                }

                if (MaxX < corners[i].x && MaxY < corners[i].y)
                {
                    MaxX = (corners[i].x);
                    MaxY = (corners[i].y);
                }
            }

            // Overlay elements' world corners are used as screen pixels directly. Others are
            // projected through Camera.main, and with no main camera the rectangle collapses to
            // zero size and never contains a point.
            if (!isInOverlay())
            {
                if (Camera.main != null)
                {
                    Vector3 topLeft = Camera.main.WorldToScreenPoint(new Vector3(MinX, MinY));
                    Vector3 topRight = Camera.main.WorldToScreenPoint(new Vector3(MaxX, MaxY));
                    // Built from the projected min corner, with width and height taken as the
                    // difference to the projected max corner.
                    rect = new Rectangle(topLeft.x, topLeft.y, topRight.x - topLeft.x, topRight.y - topLeft.y);
                }
                else
                {
                    rect = new Rectangle(0, 0, 0, 0);
                }
            }
            else
            {
                rect = new Rectangle(MinX, MinY, MaxX - MinX, MaxY - MinY);
            }
        }

        /// <summary>
        /// Sums sibling indices from the transform up to the root. For example, index 2 under a
        /// parent at index 1 under a root at index 0 gives 3. A larger value wins when several
        /// rectangles contain the press.
        /// </summary>
        public int getDepth(Transform trans)
        {
            if(trans == null)
            {
                return 0;
            }
            return trans.GetSiblingIndex() + getDepth(trans.parent);
        }
        /// <summary>
        /// Any element without a UIButton counts as overlay, so its rectangle is never projected
        /// through the camera.
        /// </summary>
        protected virtual bool isInOverlay()
        {
            if(button != null)
            {
                return button.isInOverlay();
            }
            return true;
        }
    }

    //Button Vars
    public GUIEventSystemRectagle _currentButton = null;

    //Scroll Vars
    public GUIEventSystemRectagle _currentScroll = null;

    //Hold Vars
    public GUIEventSystemRectagle _currentHold = null;

    private bool _clickInGUI;

    public List<GUIEventSystemRectagle> _listCurrentClickable;
    public List<GUIEventSystemRectagle> _listCurrentScrolls;
    public List<GUIEventSystemRectagle> _listCurrentHolds;

    /// <summary>
    /// The screen point the next scroll threshold test or scroll delta is measured from; it is
    /// updated on every scroll step.
    /// </summary>
    private Vector2 _startPosScroll;

    private bool _scrolling = false;
    private float _scaleFactor;

    [Header("Hold")]
    private bool _holding = false;

    [Header("Scroll vars")]
    public float _scrollUmbral = 10;

    /// <summary>
    /// The DebugConstants flag chooses between systems. When it is off, the Unity EventSystem is
    /// re-enabled and only this component is destroyed.
    /// </summary>
    public void Awake()
    {
        if(!Singleton<DebugConstants>.Instance.useNewEventSystem)
        { 
            _eventSys.gameObject.SetActive(true);
            Destroy(this);
            return;
        }
        _currentButton = null;
        _currentScroll = null;
        _currentHold = null;
        _listCurrentClickable = new List<GUIEventSystemRectagle>();
        _listCurrentScrolls = new List<GUIEventSystemRectagle>();
        _listCurrentHolds = new List<GUIEventSystemRectagle>();
        
        _eventSys.gameObject.SetActive(false);

        Debug.Log("This eventSyst State: " + _eventSys.gameObject.activeSelf);
    }

    /// <summary>
    /// All three lookups run on every press, and a miss writes null into the matching current
    /// field. The result is true if any scroll, hold or button was hit.
    /// </summary>
    public bool onPressDown(Vector2 screenPos)
    {
        _clickInGUI = false;

        if (isClickInGUIScroll(screenPos, out _currentScroll))
        {
            _startPosScroll = screenPos;
            _clickInGUI = true;
        }

        if (isClickInGUIHold(screenPos, out _currentHold))
        {
            _clickInGUI = true;
            // Pointer down reaches a hold element at once, before any movement.
            ExecuteEvents.pointerDownHandler(_currentHold.hold, new PointerEventData(_eventSys));
        }

        // The non-short-circuit |= guarantees the button lookup runs even after a scroll or hold
        // hit.
        return _clickInGUI |= isClickInGUIButtons(screenPos, out _currentButton);
    }

    public void onPressMoving(Vector2 screenPos)
    {
        if (_currentScroll != null && _currentScroll.scroll != null)
        {
            // Vertical is tested before horizontal. With a threshold of 10 and a start at y=100, a
            // move to y=112 begins the drag and resets the start point to the new position.
            if (!_scrolling)
            {
                if (_currentScroll.scroll.vertical && Mathf.Abs(_startPosScroll.y - screenPos.y) > _scrollUmbral)
                {
                    _scrolling = true;
                    _startPosScroll = screenPos;
                    ExecuteEvents.beginDragHandler(_currentScroll.scroll, new PointerEventData(_eventSys));
                }
                else if (_currentScroll.scroll.horizontal && Mathf.Abs(_startPosScroll.x - screenPos.x) > _scrollUmbral)
                {
                    _scrolling = true;
                    _startPosScroll = screenPos;
                    ExecuteEvents.beginDragHandler(_currentScroll.scroll, new PointerEventData(_eventSys));
                }

            }
            else
            {
                PointerEventData p = new PointerEventData(_eventSys);
                // The movement since the last call is divided by the scroll's x scale, so a 30
                // pixel move on a scroll with lossyScale 1.5 sends a delta of 20.
                p.scrollDelta = (screenPos - _startPosScroll) / _currentScroll.rectTrans.lossyScale.x;
                ExecuteEvents.scrollHandler(_currentScroll.scroll, p);
                _startPosScroll = screenPos;
            }
        }

        // Hold handling is skipped once a scroll drag has begun, so a press cannot both scroll and
        // hold.
        if (!_scrolling && _currentHold != null && _currentHold.hold != null)
        {
            // Outside the rectangle, pointer up and exit are sent on every move call while the
            // press stays outside; _holding is left unchanged.
            if (!_currentHold.rect.Contain(screenPos))
            {
                ExecuteEvents.pointerUpHandler(_currentHold.hold, new PointerEventData(_eventSys));
                ExecuteEvents.pointerExitHandler(_currentHold.hold, new PointerEventData(_eventSys));
            }
            else
            {
                // Begin-drag is sent only on the first move inside the rectangle.
                if (!_holding)
                {
                    ExecuteEvents.beginDragHandler(_currentHold.hold, new PointerEventData(_eventSys));
                    _holding = true;
                }
            }
        }
    }

    public void onPressUp(Vector2 screenPos)
    {
        if (!_scrolling)
        {
            if (_currentButton != null && _currentButton.button != null)
            {
                // A click fires only if the release is inside the same button's rectangle, so
                // sliding off before releasing cancels it.
                if(_currentButton.rect.Contain(screenPos))
                { 
                    ExecuteEvents.pointerClickHandler(_currentButton.button, new PointerEventData(_eventSys));
                    _currentButton = null;
                }
            }

            if (_currentHold != null && _currentHold.hold != null)
            {
                if (_holding)
                {
                    if (_currentHold.rect.Contain(screenPos))
                    {
                        ExecuteEvents.pointerUpHandler(_currentHold.hold, new PointerEventData(_eventSys));
                        ExecuteEvents.pointerExitHandler(_currentHold.hold, new PointerEventData(_eventSys));
                        _currentHold = null;
                        _holding = false;
                    }
                }
                else
                {
                    // A hold that never received a move inside its rectangle only gets pointer
                    // exit on release.
                    ExecuteEvents.pointerExitHandler(_currentHold.hold, new PointerEventData(_eventSys));
                }
            }
        }
        else
        {
            // _scrolling is only set while _currentScroll is set, so the scroll end-drag always
            // has a target.
            ExecuteEvents.endDragHandler(_currentScroll.scroll, new PointerEventData(_eventSys));
            _currentScroll = null;
            _scrolling = false;
        }
        // Every current field and flag is cleared on each release, ready for the next onPressDown.
        _currentButton = null;
        _currentScroll = null;
        _currentHold = null;
        _holding = false;
        _scrolling = false;
    }

    public void addToScroll(Transform newScroll)
    {
        _listCurrentScrolls.Add(new GUIEventSystemRectagle(newScroll));
    }

    /// <summary>
    /// Removes only the most recently added entry for that transform.
    /// </summary>
    public void removeToScroll(Transform toDelete)
    {
        for (int i = _listCurrentScrolls.Count - 1; i >= 0; i--)
        {
            if (_listCurrentScrolls[i].rectTrans.transform == toDelete)
            {
                _listCurrentScrolls.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// The rectangle is rebuilt only when the element's x or y position has changed since it was
    /// built; size or scale changes alone do not rebuild it. Scanning from the end with a strict
    /// depth comparison keeps the later-registered element when depths are equal.
    /// </summary>
    public bool isClickInGUIScroll(Vector2 mousePos, out GUIEventSystemRectagle candidate)
    {
        candidate = null;

        for (int i = _listCurrentScrolls.Count - 1; i >= 0; i--)
        {
            if (_listCurrentScrolls[i].lastPos.x != _listCurrentScrolls[i].rectTrans.position.x || _listCurrentScrolls[i].lastPos.y != _listCurrentScrolls[i].rectTrans.position.y)
            {
                _listCurrentScrolls[i].generateRect();
            }

            if (_listCurrentScrolls[i].rect.Contain(mousePos))
            {
                if (candidate == null)
                {
                    candidate = _listCurrentScrolls[i];
                }
                else
                {
                    if (candidate.depth < _listCurrentScrolls[i].depth)
                    {
                        candidate = _listCurrentScrolls[i];
                    }
                }
            }
        }
        return candidate != null;
    }

    public void addToClickable(Transform newClickable)
    {
        _listCurrentClickable.Add(new GUIEventSystemRectagle(newClickable));
    }

    public void removeToClickable(Transform toDelete)
    {
        for (int i = _listCurrentClickable.Count - 1; i >= 0; i--)
        {
            if (_listCurrentClickable[i].rectTrans == toDelete)
            {
                _listCurrentClickable.RemoveAt(i);
                return;
            }
        }
    }

    public bool isClickInGUIButtons(Vector2 mousePos, out GUIEventSystemRectagle candidate)
    {
        candidate = null;

        for (int i = _listCurrentClickable.Count - 1; i >= 0; i--)
        {
            // Buttons outside the overlay are rebuilt on every lookup, because a camera move
            // changes their screen rectangle without moving them.
            if (!_listCurrentClickable[i].button.isInOverlay() || (_listCurrentClickable[i].lastPos.x != _listCurrentClickable[i].rectTrans.position.x || _listCurrentClickable[i].lastPos.y != _listCurrentClickable[i].rectTrans.position.y))
            {
                _listCurrentClickable[i].generateRect();
            }

            if (_listCurrentClickable[i].rect.Contain(mousePos))
            {
                if (candidate == null)
                {
                    candidate = _listCurrentClickable[i];
                }
                else
                {
                    // A hit replaces the candidate when the candidate has no button, or when the
                    // hit's button is interactable and has greater depth.
                    if (candidate.button == null || (_listCurrentClickable[i].button.interactable && candidate.depth < _listCurrentClickable[i].depth))
                    {
                        candidate = _listCurrentClickable[i];
                    }
                }
            }
        }

        // If the best hit has no UIButton, the method reports no button even though candidate
        // still refers to that hit.
        return candidate != null && candidate.button != null;
    }

    public void addToHold(Transform newHold)
    {
        _listCurrentHolds.Add(new GUIEventSystemRectagle(newHold));
    }

    public void removeToHold(Transform toDelete)
    {
        for (int i = _listCurrentHolds.Count - 1; i >= 0; i--)
        {
            if (_listCurrentHolds[i].rectTrans == toDelete)
            {
                _listCurrentHolds.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// Uses the same position-change rebuild and depth rule as the scroll lookup, over the
    /// registered hold elements.
    /// </summary>
    public bool isClickInGUIHold(Vector2 screenPos, out GUIEventSystemRectagle candidate)
    {
        candidate = null;

        for (int i = _listCurrentHolds.Count - 1; i >= 0; i--)
        {
            if (_listCurrentHolds[i].lastPos.x != _listCurrentHolds[i].rectTrans.position.x || _listCurrentHolds[i].lastPos.y != _listCurrentHolds[i].rectTrans.position.y)
            {
                _listCurrentHolds[i].generateRect();
            }

            if (_listCurrentHolds[i].rect.Contain(screenPos))
            {
                if (candidate == null)
                {
                    candidate = _listCurrentHolds[i];
                }else
                { 
                    if (candidate.depth < _listCurrentHolds[i].depth)
                    {
                        candidate = _listCurrentHolds[i];
                    }
                }
            }
        }
        return candidate != null;
    }
}
