// Stand-in for Unity's colliders and Physics ray casts: rays tested against the enabled colliders of active objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public class Collider : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger { get; set; }
        public float contactOffset { get; set; } = 0.01f;

        /// <summary>The world-space box around the collider.</summary>
        public Bounds bounds
        {
            get { return enabled && gameObject.activeInHierarchy ? Geometry.ToWorld(transform, LocalBounds) : new Bounds(); }
        }

        internal virtual Bounds LocalBounds
        {
            get { return new Bounds(); }
        }

        /// <summary>Distance along the ray (in its world units) to where it enters the shape, in local space.</summary>
        internal virtual bool IntersectLocal(Vector3 origin, Vector3 direction, out float t, out Vector3 localNormal)
        {
            return IntersectBox(LocalBounds, origin, direction, out t, out localNormal);
        }

        internal static bool IntersectBox(Bounds box, Vector3 origin, Vector3 direction, out float t, out Vector3 localNormal)
        {
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            localNormal = Vector3.zero;
            Vector3 min = box.min;
            Vector3 max = box.max;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = origin[axis];
                float d = direction[axis];
                if (Mathf.Abs(d) < 1e-9f)
                {
                    if (o < min[axis] || o > max[axis])
                    {
                        t = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (min[axis] - o) / d;
                float t2 = (max[axis] - o) / d;
                float sign = -1f;
                if (t1 > t2)
                {
                    float s = t1;
                    t1 = t2;
                    t2 = s;
                    sign = 1f;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    localNormal = Vector3.zero;
                    localNormal[axis] = sign;
                }
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax)
                {
                    t = 0f;
                    return false;
                }
            }
            if (tMax < 0f)
            {
                t = 0f;
                return false;
            }
            // A ray whose origin lies inside the box gets a hit at distance 0 here, while Unity's
            // ray casts do not detect a collider that contains the ray's origin.
            t = Mathf.Max(tMin, 0f);
            return true;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Physics.CastAgainst(this, ray, maxDistance, out hitInfo);
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            Bounds b = LocalBounds;
            Vector3 min = b.min;
            Vector3 max = b.max;
            // Every shape is clamped to its local box, so for a SphereCollider this stub can
            // return a corner of the sphere's bounding cube, where Unity returns a point on the
            // sphere's surface.
            local = new Vector3(Mathf.Clamp(local.x, min.x, max.x), Mathf.Clamp(local.y, min.y, max.y), Mathf.Clamp(local.z, min.z, max.z));
            return transform.TransformPoint(local);
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Bounds b = bounds;
            Vector3 min = b.min;
            Vector3 max = b.max;
            return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds LocalBounds
        {
            get { return new Bounds(center, size); }
        }
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Bounds LocalBounds
        {
            get { return new Bounds(center, Vector3.one * radius * 2f); }
        }

        internal override bool IntersectLocal(Vector3 origin, Vector3 direction, out float t, out Vector3 localNormal)
        {
            Vector3 oc = origin - center;
            float a = Vector3.Dot(direction, direction);
            float b = 2f * Vector3.Dot(oc, direction);
            float c = Vector3.Dot(oc, oc) - radius * radius;
            float disc = b * b - 4f * a * c;
            localNormal = Vector3.zero;
            t = 0f;
            if (disc < 0f || a <= 0f)
            {
                return false;
            }
            float sq = Mathf.Sqrt(disc);
            float t0 = (-b - sq) / (2f * a);
            float t1 = (-b + sq) / (2f * a);
            if (t1 < 0f)
            {
                return false;
            }
            // When the ray starts inside the sphere, t is clamped to 0 and a hit is reported at
            // the origin, whereas Unity's ray casts skip a collider that contains the ray's
            // origin.
            t = Mathf.Max(t0, 0f);
            localNormal = (oc + direction * t).normalized;
            return true;
        }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;

        public Collider collider
        {
            get { return m_Collider; }
        }

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }

        public Transform transform
        {
            get { return m_Collider != null ? m_Collider.transform : null; }
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool autoSimulation { get; set; } = true;

        /// <summary>The colliders a query can hit: enabled, on active objects, in the layer mask.</summary>
        private static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction triggers)
        {
            bool hitTriggers = triggers == QueryTriggerInteraction.Collide || (triggers == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (GameObject go in GameObject.s_All.ToArray())
            {
                if (!go || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c.enabled && (hitTriggers || !c.isTrigger))
                    {
                        yield return c;
                    }
                }
            }
        }

        internal static bool CastAgainst(Collider c, Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            if (!c.enabled || !c.gameObject.activeInHierarchy)
            {
                return false;
            }
            Matrix4x4 toLocal = c.transform.worldToLocalMatrix;
            Vector3 origin = toLocal.MultiplyPoint3x4(ray.origin);
            Vector3 direction = toLocal.MultiplyVector(ray.direction);
            float t;
            Vector3 localNormal;
            if (!c.IntersectLocal(origin, direction, out t, out localNormal) || t > maxDistance)
            {
                return false;
            }
            hit.m_Collider = c;
            hit.distance = t;
            hit.point = ray.GetPoint(t);
            hit.normal = c.transform.TransformDirection(localNormal).normalized;
            return true;
        }

        public static RaycastHit[] RaycastAll(Ray ray)
        {
            return RaycastAll(ray.origin, ray.direction, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            return RaycastAll(ray.origin, ray.direction, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Ray ray = new Ray(origin, direction);
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
            {
                RaycastHit hit;
                if (CastAgainst(c, ray, maxDistance, out hit))
                {
                    hits.Add(hit);
                }
            }
            return hits.ToArray();
        }

        public static bool Raycast(Ray ray)
        {
            RaycastHit hit;
            return Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Ray ray, float maxDistance)
        {
            RaycastHit hit;
            return Raycast(ray.origin, ray.direction, out hit, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Ray ray, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }

        /// <summary>The nearest hit along the ray.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit[] hits = RaycastAll(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            if (hits.Length == 0)
            {
                hitInfo = new RaycastHit();
                return false;
            }
            hitInfo = hits.OrderBy(h => h.distance).First();
            return true;
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }

        internal virtual Vector2 LocalSize
        {
            get { return Vector2.zero; }
        }

        public Bounds bounds
        {
            get { return Geometry.ToWorld(transform, new Bounds(offset, LocalSize)); }
        }

        public bool OverlapPoint(Vector2 point)
        {
            Vector3 local = transform.InverseTransformPoint(point);
            Vector2 half = LocalSize * 0.5f;
            // The test is always an axis-aligned box of LocalSize, so a CircleCollider2D here also
            // overlaps points in the corners of its bounding square, which Unity's circle test
            // rejects.
            return Mathf.Abs(local.x - offset.x) <= half.x && Mathf.Abs(local.y - offset.y) <= half.y;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2 LocalSize
        {
            get { return size; }
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Vector2 LocalSize
        {
            get { return Vector2.one * radius * 2f; }
        }
    }
}
