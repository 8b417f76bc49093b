// Stand-in for the Unity engine (UnityEngine.UI): ScrollRect moving its content by drags, scrolls, inertia and normalized positions.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        private Vector2 scrollVelocity;
        private bool dragging;
        private Vector2 pointerStart;
        private Vector2 contentStart;
        private Vector2 previousPosition;

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;

        public Vector2 velocity
        {
            get
            {
                return scrollVelocity;
            }
            set
            {
                scrollVelocity = value;
            }
        }

        protected RectTransform viewRect
        {
            get
            {
                return viewport != null ? viewport : transform as RectTransform;
            }
        }

        public float horizontalNormalizedPosition
        {
            get
            {
                Bounds2 b;
                return GetBounds(out b) ? Normalized(b.contentMin.x, b.contentMax.x, b.viewMin.x, b.viewMax.x) : 0f;
            }
            set
            {
                Bounds2 b;
                if (GetBounds(out b))
                {
                    MoveContent(b, ShiftTo(value, b.contentMin.x, b.contentMax.x, b.viewMin.x, b.viewMax.x), 0f);
                }
            }
        }

        public float verticalNormalizedPosition
        {
            get
            {
                Bounds2 b;
                return GetBounds(out b) ? Normalized(b.contentMin.y, b.contentMax.y, b.viewMin.y, b.viewMax.y) : 0f;
            }
            set
            {
                Bounds2 b;
                if (GetBounds(out b))
                {
                    MoveContent(b, 0f, ShiftTo(value, b.contentMin.y, b.contentMax.y, b.viewMin.y, b.viewMax.y));
                }
            }
        }

        public Vector2 normalizedPosition
        {
            get
            {
                return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            }
            set
            {
                horizontalNormalizedPosition = value.x;
                verticalNormalizedPosition = value.y;
            }
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            // Unity clears the velocity here only for the left button; this stub clears it for any
            // button.
            scrollVelocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null)
            {
                return;
            }
            pointerStart = eventData.position;
            contentStart = content.anchoredPosition;
            dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null)
            {
                return;
            }
            Vector2 moved = eventData.position - pointerStart;
            // Unity maps the pointer into the view's rectangle through the press camera; this stub
            // divides the raw screen delta by the content parent's lossy scale.
            Vector3 scale = content.parent != null ? content.parent.lossyScale : Vector3.one;
            float dx = horizontal && scale.x != 0f ? moved.x / scale.x : 0f;
            float dy = vertical && scale.y != 0f ? moved.y / scale.y : 0f;
            content.anchoredPosition = new Vector2(contentStart.x + dx, contentStart.y + dy);
            // For Elastic, Unity damps a drag past the edge with a rubber-band offset; here
            // elastic content follows the pointer freely and is brought back only by LateUpdate
            // once the drag ends.
            if (movementType == MovementType.Clamped)
            {
                ClampContent();
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                dragging = false;
            }
        }

        // Like Unity, scroll deltas are "down is positive" and get flipped; a single-axis scroller takes the larger component.
        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || content == null)
            {
                return;
            }
            float dx = data.scrollDelta.x;
            float dy = -data.scrollDelta.y;
            if (vertical && !horizontal)
            {
                if (Mathf.Abs(dx) > Mathf.Abs(dy))
                {
                    dy = dx;
                }
                dx = 0f;
            }
            if (horizontal && !vertical)
            {
                if (Mathf.Abs(dy) > Mathf.Abs(dx))
                {
                    dx = dy;
                }
                dy = 0f;
            }
            Vector2 position = content.anchoredPosition;
            content.anchoredPosition = new Vector2(position.x + dx * scrollSensitivity, position.y + dy * scrollSensitivity);
            if (movementType == MovementType.Clamped)
            {
                ClampContent();
            }
        }

        protected virtual void LateUpdate()
        {
            if (content == null)
            {
                return;
            }
            // Unity's ScrollRect uses Time.unscaledDeltaTime here; with the scaled delta, inertia
            // follows Time.timeScale, and a timeScale of 0 freezes it.
            float dt = Time.deltaTime;
            Vector2 position = content.anchoredPosition;
            if (dragging)
            {
                if (inertia && dt > 0f)
                {
                    Vector2 current = (position - previousPosition) / dt;
                    scrollVelocity = Vector2.Lerp(scrollVelocity, current, dt * 10f);
                }
            }
            else
            {
                if (scrollVelocity.x != 0f || scrollVelocity.y != 0f)
                {
                    if (inertia && dt > 0f)
                    {
                        scrollVelocity *= Mathf.Pow(decelerationRate, dt);
                        // Unity stops each axis on its own once that axis's speed drops below 1;
                        // here both stop together when the whole velocity's length does.
                        if (scrollVelocity.magnitude < 1f)
                        {
                            scrollVelocity = Vector2.zero;
                        }
                        float vx = horizontal ? scrollVelocity.x : 0f;
                        float vy = vertical ? scrollVelocity.y : 0f;
                        content.anchoredPosition = new Vector2(position.x + vx * dt, position.y + vy * dt);
                    }
                    else if (!inertia)
                    {
                        scrollVelocity = Vector2.zero;
                    }
                }
                // Unity eases Elastic content back with SmoothDamp over its elasticity time; this
                // stub snaps it back within one frame, as it does for Clamped.
                if (movementType != MovementType.Unrestricted)
                {
                    ClampContent();
                }
            }
            previousPosition = content.anchoredPosition;
        }

        private struct Bounds2
        {
            public Vector2 contentMin;
            public Vector2 contentMax;
            public Vector2 viewMin;
            public Vector2 viewMax;
            public Vector2 parentScale;
        }

        // Content and view rectangles in the view's local space, walking the transforms between them.
        private bool GetBounds(out Bounds2 b)
        {
            b = new Bounds2();
            RectTransform view = viewRect;
            if (content == null || view == null)
            {
                return false;
            }
            float ox = 0f;
            float oy = 0f;
            float sx = 1f;
            float sy = 1f;
            // Only local positions and scales along the chain count, so any rotation is ignored;
            // Unity instead maps the content's world corners into the view's space.
            for (Transform t = content; t != null && t != view; t = t.parent)
            {
                Vector3 lp = t.localPosition;
                Vector3 ls = t.localScale;
                ox = lp.x + ls.x * ox;
                oy = lp.y + ls.y * oy;
                sx *= ls.x;
                sy *= ls.y;
            }
            Rect c = content.rect;
            b.contentMin = new Vector2(ox + sx * c.x, oy + sy * c.y);
            b.contentMax = new Vector2(ox + sx * (c.x + c.width), oy + sy * (c.y + c.height));
            Rect v = view.rect;
            b.viewMin = new Vector2(v.x, v.y);
            b.viewMax = new Vector2(v.x + v.width, v.y + v.height);
            Vector3 own = content.localScale;
            b.parentScale = new Vector2(own.x != 0f ? sx / own.x : 1f, own.y != 0f ? sy / own.y : 1f);
            return true;
        }

        private static float Normalized(float contentMin, float contentMax, float viewMin, float viewMax)
        {
            float hidden = (contentMax - contentMin) - (viewMax - viewMin);
            if (hidden <= 0f)
            {
                return viewMin > contentMin ? 1f : 0f;
            }
            return (viewMin - contentMin) / hidden;
        }

        private static float ShiftTo(float value, float contentMin, float contentMax, float viewMin, float viewMax)
        {
            float hidden = (contentMax - contentMin) - (viewMax - viewMin);
            return (viewMin - value * hidden) - contentMin;
        }

        // Content larger than the view must cover it; smaller content sits at the top (vertical) or left (horizontal).
        private static float ClampShift(float contentMin, float contentMax, float viewMin, float viewMax, bool alignMax)
        {
            if (contentMax - contentMin < viewMax - viewMin)
            {
                // Unity places content smaller than the view by the content's pivot rather than
                // always at the top or the left.
                return alignMax ? viewMax - contentMax : viewMin - contentMin;
            }
            if (contentMin > viewMin)
            {
                return viewMin - contentMin;
            }
            if (contentMax < viewMax)
            {
                return viewMax - contentMax;
            }
            return 0f;
        }

        private void ClampContent()
        {
            Bounds2 b;
            if (!GetBounds(out b))
            {
                return;
            }
            float dx = horizontal ? ClampShift(b.contentMin.x, b.contentMax.x, b.viewMin.x, b.viewMax.x, false) : 0f;
            float dy = vertical ? ClampShift(b.contentMin.y, b.contentMax.y, b.viewMin.y, b.viewMax.y, true) : 0f;
            if (dx != 0f)
            {
                scrollVelocity.x = 0f;
            }
            if (dy != 0f)
            {
                scrollVelocity.y = 0f;
            }
            MoveContent(b, dx, dy);
        }

        // A shift measured in view space, applied to the content's anchored position.
        private void MoveContent(Bounds2 b, float dx, float dy)
        {
            if (dx == 0f && dy == 0f)
            {
                return;
            }
            Vector2 position = content.anchoredPosition;
            float px = b.parentScale.x != 0f ? dx / b.parentScale.x : dx;
            float py = b.parentScale.y != 0f ? dy / b.parentScale.y : dy;
            content.anchoredPosition = new Vector2(position.x + px, position.y + py);
        }
    }
}
