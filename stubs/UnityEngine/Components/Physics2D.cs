// Stand-in for the Unity engine (UnityEngine.Physics2D, Collider2D, BoxCollider2D, CircleCollider2D, RaycastHit2D, LayerMask): 2D ray and point queries over the live colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// These queries have no physics world: each one walks every enabled collider that
    /// FindObjectsOfType returns and tests its shape against the query. Boxes stay aligned to the
    /// axes whatever the transform's rotation, unlike Unity, where a BoxCollider2D turns with its
    /// object.
    /// </summary>
    public struct LayerMask
    {
        private static readonly List<string> _names = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        // Layers the project defines get the next free index (from 8) the first time they are named.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            int index = _names.IndexOf(layerName);
            // Unity returns -1 for a name its project settings do not define, rather than adding
            // it.
            if (index < 0)
            {
                if (_names.Count >= 32)
                {
                    return -1;
                }
                _names.Add(layerName);
                index = _names.Count - 1;
            }
            return index;
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < _names.Count ? _names[layer] : "";
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }

        protected Vector2 worldCenter
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 position = transform.position;
                return new Vector2(position.x + offset.x * scale.x, position.y + offset.y * scale.y);
            }
        }

        public abstract Bounds bounds { get; }

        public abstract bool OverlapPoint(Vector2 point);

        // Distance along the (unit) direction from origin to the first crossing of the shape's edge; false when it is missed.
        internal abstract bool intersect(Vector2 origin, Vector2 direction, out float distance, out Vector2 normal);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector2 world = new Vector2(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y));
                return new Bounds(worldCenter, world);
            }
        }

        public override bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }

        internal override bool intersect(Vector2 origin, Vector2 direction, out float distance, out Vector2 normal)
        {
            Bounds b = bounds;
            float near = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            normal = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = origin[axis];
                float d = direction[axis];
                float lo = b.min[axis];
                float hi = b.max[axis];
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi)
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - o) / d;
                float t2 = (hi - o) / d;
                float sign = -1f;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                    sign = 1f;
                }
                if (t1 > near)
                {
                    near = t1;
                    normal = axis == 0 ? new Vector2(sign, 0f) : new Vector2(0f, sign);
                }
                far = Math.Min(far, t2);
            }
            distance = Math.Max(near, 0f);
            return near <= far && far >= 0f;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        private float worldRadius
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            }
        }

        public override Bounds bounds
        {
            get
            {
                float r = worldRadius;
                return new Bounds(worldCenter, new Vector3(r * 2f, r * 2f, 0f));
            }
        }

        public override bool OverlapPoint(Vector2 point)
        {
            float r = worldRadius;
            return (point - worldCenter).sqrMagnitude <= r * r;
        }

        internal override bool intersect(Vector2 origin, Vector2 direction, out float distance, out Vector2 normal)
        {
            Vector2 center = worldCenter;
            float r = worldRadius;
            Vector2 toOrigin = origin - center;
            float c = toOrigin.sqrMagnitude - r * r;
            float b = Vector2.Dot(toOrigin, direction);
            float disc = b * b - c;
            distance = 0f;
            normal = Vector2.zero;
            if (disc < 0f || (c > 0f && b > 0f))
            {
                return false;
            }
            distance = Math.Max(-b - (float)Math.Sqrt(disc), 0f);
            normal = (origin + direction * distance - center).normalized;
            return true;
        }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        // A zero direction (an orthographic camera's ray) tests the origin point only.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D best = new RaycastHit2D();
            float bestDistance = float.PositiveInfinity;
            Vector2 dir = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.zero;
            foreach (Collider2D collider in candidates(layerMask))
            {
                float d;
                Vector2 n;
                if (dir == Vector2.zero)
                {
                    if (!collider.OverlapPoint(origin))
                    {
                        continue;
                    }
                    d = 0f;
                    n = Vector2.zero;
                }
                else if (!collider.intersect(origin, dir, out d, out n))
                {
                    continue;
                }
                if (d <= distance && d < bestDistance)
                {
                    bestDistance = d;
                    best = new RaycastHit2D { collider = collider, point = origin + dir * d, normal = n, distance = d };
                }
            }
            return best;
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            foreach (Collider2D collider in candidates(layerMask))
            {
                if (collider.OverlapPoint(point))
                {
                    return collider;
                }
            }
            return null;
        }

        private static List<Collider2D> candidates(int layerMask)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0)
                {
                    found.Add(collider);
                }
            }
            return found;
        }
    }
}
