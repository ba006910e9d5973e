// Stand-in for Unity's 2D physics: the colliders' shapes (circle, box, capsule, polygon, edge) in world space, Rigidbody2D moved by its
// velocity (forces, drag, gravity scale and constraints) or MovePosition (within its constraints too), the trigger and collision
// messages (Enter, Stay, Exit) between bodies by the layer matrix, and the overlap, ray and circle-cast queries. The collision response
// is the one the game's bodies need: a Dynamic body's solid colliders are pushed out of the solid colliders of Static and Kinematic
// bodies (or of no body), a Kinematic body's first and in short steps, each followed by the walls' (so that a body a Kinematic one
// pushes into a wall, in a corner too, stays on its side of the wall), and its velocity into them is taken away; Dynamic bodies pass
// through each other, and effectors are not applied.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

    public enum ForceMode2D { Force, Impulse }

    public enum RigidbodyInterpolation2D { None, Interpolate, Extrapolate }

    public enum CollisionDetectionMode2D { Discrete, Continuous }

    public enum RigidbodySleepMode2D { NeverSleep, StartAwake, StartAsleep }

    public enum CapsuleDirection2D { Vertical, Horizontal }

    public enum SimulationMode2D { FixedUpdate, Update, Script }

    public sealed class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D() { }
        public PhysicsMaterial2D(string name) { this.name = name; }
        public float friction { get; set; } = 0.4f;
        public float bounciness { get; set; }
    }

    public struct ContactPoint2D
    {
        internal Vector2 m_Point, m_Normal;
        internal Collider2D m_Collider, m_OtherCollider;
        public Vector2 point => m_Point;
        public Vector2 normal => m_Normal;
        /// <summary>
        /// Separation, relative velocity and normal impulse are fixed at zero here. Unity fills
        /// them from the contact solver.
        /// </summary>
        public float separation => 0f;
        public Collider2D collider => m_Collider;
        public Collider2D otherCollider => m_OtherCollider;
        public Rigidbody2D rigidbody => m_Collider?.attachedRigidbody;
        public Rigidbody2D otherRigidbody => m_OtherCollider?.attachedRigidbody;
        public Vector2 relativeVelocity => Vector2.zero;
        public float normalImpulse => 0f;
    }

    public class Collision2D
    {
        internal Collider2D m_Collider, m_OtherCollider;
        internal ContactPoint2D[] m_Contacts = Array.Empty<ContactPoint2D>();
        internal Vector2 m_RelativeVelocity;

        public Collider2D collider => m_Collider;
        public Collider2D otherCollider => m_OtherCollider;
        public Rigidbody2D rigidbody => m_Collider?.attachedRigidbody;
        public Rigidbody2D otherRigidbody => m_OtherCollider?.attachedRigidbody;
        public Transform transform => m_Collider?.transform;
        public GameObject gameObject => m_Collider?.gameObject;
        public Vector2 relativeVelocity => m_RelativeVelocity;
        public bool enabled => true;
        public ContactPoint2D[] contacts => m_Contacts;
        public int contactCount => m_Contacts.Length;
        public ContactPoint2D GetContact(int index) => m_Contacts[index];
        public int GetContacts(ContactPoint2D[] contacts) { int n = Math.Min(contacts.Length, m_Contacts.Length); Array.Copy(m_Contacts, contacts, n); return n; }
        public int GetContacts(List<ContactPoint2D> contacts) { contacts.Clear(); contacts.AddRange(m_Contacts); return m_Contacts.Length; }
    }

    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        internal Vector2 m_Point, m_Normal, m_Centroid;
        internal float m_Distance, m_Fraction;

        public Collider2D collider => m_Collider;
        public Rigidbody2D rigidbody => m_Collider?.attachedRigidbody;
        public Transform transform => m_Collider?.attachedRigidbody != null ? m_Collider.attachedRigidbody.transform : m_Collider?.transform;
        public Vector2 point { get => m_Point; set => m_Point = value; }
        public Vector2 normal { get => m_Normal; set => m_Normal = value; }
        public Vector2 centroid { get => m_Centroid; set => m_Centroid = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }
        public float fraction { get => m_Fraction; set => m_Fraction = value; }
        public static implicit operator bool(RaycastHit2D hit) => hit.m_Collider != null;
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        /// <summary>
        /// The depth and normal-angle settings are stored, but the query filters here never read
        /// them. Unity filters hits by them.
        /// </summary>
        public bool useDepth;
        public bool useOutsideDepth;
        public bool useNormalAngle;
        public bool useOutsideNormalAngle;
        public LayerMask layerMask;
        public float minDepth, maxDepth, minNormalAngle, maxNormalAngle;

        public static ContactFilter2D noFilter => new ContactFilter2D { useTriggers = true };
        public bool isFiltering => !useTriggers || useLayerMask;
        public ContactFilter2D NoFilter() { this = noFilter; return this; }
        public void SetLayerMask(LayerMask mask) { layerMask = mask; useLayerMask = true; }
        public void ClearLayerMask() { useLayerMask = false; }
        public void SetDepth(float min, float max) { minDepth = min; maxDepth = max; useDepth = true; }
        public bool IsFilteringTrigger(Collider2D collider) => !useTriggers && collider.isTrigger;
        public bool IsFilteringLayerMask(GameObject obj) => useLayerMask && (layerMask.value & (1 << obj.layer)) == 0;
    }

    public struct ColliderDistance2D
    {
        public Vector2 pointA { get; set; }
        public Vector2 pointB { get; set; }
        public float distance { get; set; }
        public bool isOverlapped => distance < 0f;
        public bool isValid { get; set; }
        public Vector2 normal => (pointB - pointA).normalized;
    }

    /// <summary>A collider's shape in world space: a circle, a closed polygon, or an open chain of segments.</summary>
    internal struct Shape2D
    {
        public bool IsCircle;
        public bool Closed;
        public Vector2 Center;
        public float Radius;
        public Vector2[] Points;

        public Rect Aabb
        {
            get
            {
                if (IsCircle) return new Rect(Center.x - Radius, Center.y - Radius, Radius * 2, Radius * 2);
                float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
                foreach (var p in Points) { minX = Math.Min(minX, p.x); minY = Math.Min(minY, p.y); maxX = Math.Max(maxX, p.x); maxY = Math.Max(maxY, p.y); }
                return new Rect(minX, minY, maxX - minX, maxY - minY);
            }
        }
    }

    internal static class Geometry2D
    {
        static IEnumerable<(Vector2 a, Vector2 b)> Edges(Shape2D s)
        {
            var p = s.Points;
            for (int i = 0; i + 1 < p.Length; i++) yield return (p[i], p[i + 1]);
            if (s.Closed && p.Length > 2) yield return (p[p.Length - 1], p[0]);
        }

        internal static Vector2 ClosestOnSegment(Vector2 a, Vector2 b, Vector2 p)
        {
            Vector2 ab = b - a;
            float len = ab.sqrMagnitude;
            if (len < 1e-12f) return a;
            float t = Mathf.Clamp01(Vector2.Dot(p - a, ab) / len);
            return a + ab * t;
        }

        internal static bool PolygonContains(Vector2[] poly, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
            {
                if ((poly[i].y > p.y) != (poly[j].y > p.y) &&
                    p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                    inside = !inside;
            }
            return inside;
        }

        internal static bool Contains(Shape2D s, Vector2 p)
        {
            if (s.IsCircle) return (p - s.Center).sqrMagnitude <= s.Radius * s.Radius;
            return s.Closed && s.Points.Length > 2 && PolygonContains(s.Points, p);
        }

        internal static Vector2 ClosestPoint(Shape2D s, Vector2 p)
        {
            if (Contains(s, p)) return p;
            if (s.IsCircle) return s.Center + (p - s.Center).normalized * s.Radius;
            return ClosestOnEdges(s, p);
        }

        /// <summary>The point of a polygon's or chain's edges nearest to p, whether p is inside or not.</summary>
        static Vector2 ClosestOnEdges(Shape2D s, Vector2 p)
        {
            Vector2 best = s.Points.Length > 0 ? s.Points[0] : p;
            float bestD = float.MaxValue;
            foreach (var (a, b) in Edges(s))
            {
                Vector2 c = ClosestOnSegment(a, b, p);
                float d = (c - p).sqrMagnitude;
                if (d < bestD) { bestD = d; best = c; }
            }
            return best;
        }

        static bool SegmentsIntersect(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2)
        {
            float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;
            Vector2 r = p2 - p1, s = q2 - q1;
            float denom = Cross(r, s);
            if (Math.Abs(denom) < 1e-12f)
            {
                if (Math.Abs(Cross(q1 - p1, r)) > 1e-9f) return false;
                float rr = Vector2.Dot(r, r);
                if (rr < 1e-12f) return (p1 - q1).sqrMagnitude < 1e-12f;
                float t0 = Vector2.Dot(q1 - p1, r) / rr, t1 = Vector2.Dot(q2 - p1, r) / rr;
                return Math.Max(t0, t1) >= 0 && Math.Min(t0, t1) <= 1;
            }
            float t = Cross(q1 - p1, s) / denom, u = Cross(q1 - p1, r) / denom;
            return t >= 0 && t <= 1 && u >= 0 && u <= 1;
        }

        internal static bool Overlap(Shape2D a, Shape2D b)
        {
            if (a.IsCircle && b.IsCircle)
            {
                float r = a.Radius + b.Radius;
                return (a.Center - b.Center).sqrMagnitude <= r * r;
            }
            if (a.IsCircle) return CirclePoly(a, b);
            if (b.IsCircle) return CirclePoly(b, a);
            foreach (var (p1, p2) in Edges(a))
                foreach (var (q1, q2) in Edges(b))
                    if (SegmentsIntersect(p1, p2, q1, q2)) return true;
            if (a.Points.Length > 0 && Contains(b, a.Points[0])) return true;
            if (b.Points.Length > 0 && Contains(a, b.Points[0])) return true;
            return false;
        }

        static bool CirclePoly(Shape2D c, Shape2D poly)
        {
            if (Contains(poly, c.Center)) return true;
            foreach (var (a, b) in Edges(poly))
                if ((ClosestOnSegment(a, b, c.Center) - c.Center).sqrMagnitude <= c.Radius * c.Radius) return true;
            return false;
        }

        /// <summary>How far, and which way, shape a must move to leave shape b (zero when they do not overlap); polygons are
        /// taken as convex.</summary>
        internal static Vector2 Penetration(Shape2D a, Shape2D b)
        {
            if (a.IsCircle && b.IsCircle)
            {
                Vector2 d = a.Center - b.Center;
                float depth = a.Radius + b.Radius - d.magnitude;
                if (depth <= 0f) return Vector2.zero;
                return (d.sqrMagnitude > 1e-12f ? d.normalized : Vector2.up) * depth;
            }
            if (b.IsCircle) return -Penetration(b, a);
            if (a.IsCircle)
            {
                Vector2 c = a.Center;
                Vector2 away = c - ClosestOnEdges(b, c);
                float distance = away.magnitude;
                if (Contains(b, c)) return distance > 1e-6f ? -away / distance * (distance + a.Radius) : Vector2.up * a.Radius;
                if (distance >= a.Radius) return Vector2.zero;
                return (distance > 1e-6f ? away / distance : Vector2.up) * (a.Radius - distance);
            }
            // Separating axes: the edge normals of both; the push is along the axis of least overlap.
            Vector2 push = Vector2.zero;
            float least = float.MaxValue;
            foreach (var shape in new[] { a, b })
                foreach (var (p, q) in Edges(shape))
                {
                    Vector2 n = new Vector2(q.y - p.y, p.x - q.x);
                    if (n.sqrMagnitude < 1e-12f) continue;
                    n = n.normalized;
                    float minA = a.Points.Min(v => Vector2.Dot(v, n)), maxA = a.Points.Max(v => Vector2.Dot(v, n));
                    float minB = b.Points.Min(v => Vector2.Dot(v, n)), maxB = b.Points.Max(v => Vector2.Dot(v, n));
                    float up = maxB - minA, down = maxA - minB;
                    if (up <= 0f || down <= 0f) return Vector2.zero;
                    if (Math.Min(up, down) < least)
                    {
                        least = Math.Min(up, down);
                        push = up < down ? n * up : -n * down;
                    }
                }
            return push;
        }

        /// <summary>Where a ray first meets the shape: a start inside hits at distance 0.</summary>
        internal static bool Ray(Shape2D s, Vector2 origin, Vector2 dir, float maxDistance, out float distance, out Vector2 normal)
        {
            distance = 0f;
            normal = -dir;
            if (Contains(s, origin)) return true;
            float best = float.MaxValue;
            Vector2 bestN = Vector2.zero;
            if (s.IsCircle)
            {
                Vector2 m = origin - s.Center;
                float b = Vector2.Dot(m, dir), c = m.sqrMagnitude - s.Radius * s.Radius;
                float disc = b * b - c;
                if (disc < 0f) return false;
                float t = -b - Mathf.Sqrt(disc);
                if (t < 0f || t > maxDistance) return false;
                distance = t;
                normal = (origin + dir * t - s.Center).normalized;
                return true;
            }
            foreach (var (a, b) in Edges(s))
            {
                Vector2 e = b - a;
                float denom = dir.x * e.y - dir.y * e.x;
                if (Math.Abs(denom) < 1e-12f) continue;
                Vector2 w = a - origin;
                float t = (w.x * e.y - w.y * e.x) / denom;
                float u = (w.x * dir.y - w.y * dir.x) / denom;
                if (t >= 0 && t <= maxDistance && u >= 0 && u <= 1 && t < best)
                {
                    best = t;
                    bestN = new Vector2(-e.y, e.x).normalized;
                    if (Vector2.Dot(bestN, dir) > 0) bestN = -bestN;
                }
            }
            if (best == float.MaxValue) return false;
            distance = best;
            normal = bestN;
            return true;
        }
    }

    [StandIn.System]
    public abstract class Collider2D : Behaviour
    {
        static readonly List<Collider2D> s_Live = new List<Collider2D>();
        internal static IReadOnlyList<Collider2D> Live => s_Live;

        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;
        [SerializeField] PhysicsMaterial2D m_Material;
        [SerializeField] bool m_UsedByEffector;
        [SerializeField] float m_Density = 1f;

        static Collider2D()
        {
            Runtime.s_ResetHandlers.Add(() => s_Live.Clear());
        }

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
        public PhysicsMaterial2D sharedMaterial { get => m_Material; set => m_Material = value; }
        public bool usedByEffector { get => m_UsedByEffector; set => m_UsedByEffector = value; }
        public bool usedByComposite { get; set; }
        public float density { get => m_Density; set => m_Density = value; }
        /// <summary>
        /// Friction and bounciness are reported but play no part in the collision response here.
        /// Unity applies them to contacts.
        /// </summary>
        public float friction => m_Material != null ? m_Material.friction : 0.4f;
        public float bounciness => m_Material != null ? m_Material.bounciness : 0f;
        public int shapeCount => 1;
        public LayerMask includeLayers { get; set; }
        public LayerMask excludeLayers { get; set; }
        public LayerMask callbackLayers { get; set; } = -1;
        public LayerMask contactCaptureLayers { get; set; } = -1;
        public int layerOverridePriority { get; set; }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal override void StandInEnable() { if (!s_Live.Contains(this)) s_Live.Add(this); }
        internal override void StandInDisable() => s_Live.Remove(this);

        internal abstract Shape2D WorldShape();

        internal Vector2 WorldPoint(Vector2 local) => transform.TransformPoint(new Vector3(local.x + m_Offset.x, local.y + m_Offset.y, 0f));

        internal float ScaleFactor { get { Vector3 s = transform.lossyScale; return Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }

        public Bounds bounds
        {
            get
            {
                Rect r = WorldShape().Aabb;
                return new Bounds(new Vector3(r.center.x, r.center.y, transform.position.z), new Vector3(r.width, r.height, 0f));
            }
        }

        public Vector2 ClosestPoint(Vector2 position) => Geometry2D.ClosestPoint(WorldShape(), position);
        public bool OverlapPoint(Vector2 point) => Geometry2D.Contains(WorldShape(), point);
        /// <summary>
        /// This answers from the two shapes' overlap at the moment of the call. Unity answers from
        /// the contacts found in the last simulation step.
        /// </summary>
        public bool IsTouching(Collider2D collider) => collider != null && collider.m_Live && m_Live && Geometry2D.Overlap(WorldShape(), collider.WorldShape());
        public bool IsTouching(ContactFilter2D contactFilter) => OverlapCollider(contactFilter, new List<Collider2D>()) > 0;
        public bool IsTouchingLayers() => IsTouchingLayers(Physics2D.AllLayers);
        public bool IsTouchingLayers(int layerMask) => s_Live.Any(c => c != this && (layerMask & (1 << c.gameObject.layer)) != 0 && IsTouching(c));

        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            var list = new List<Collider2D>();
            OverlapCollider(contactFilter, list);
            int n = Math.Min(results.Length, list.Count);
            for (int i = 0; i < n; i++) results[i] = list[i];
            return n;
        }

        public int OverlapCollider(ContactFilter2D contactFilter, List<Collider2D> results)
        {
            results.Clear();
            var me = WorldShape();
            foreach (var c in s_Live.ToArray())
            {
                if (c == this || contactFilter.IsFilteringTrigger(c) || contactFilter.IsFilteringLayerMask(c.gameObject)) continue;
                if (Geometry2D.Overlap(me, c.WorldShape())) results.Add(c);
            }
            return results.Count;
        }

        public int Overlap(ContactFilter2D contactFilter, List<Collider2D> results) => OverlapCollider(contactFilter, results);

        /// <summary>
        /// The result is approximate. It takes b's closest point to a's centre, then a's closest
        /// point to that, and negates the gap when the shapes overlap. Unity computes the exact
        /// minimum separation or penetration.
        /// </summary>
        public ColliderDistance2D Distance(Collider2D collider)
        {
            var a = WorldShape();
            var b = collider.WorldShape();
            Vector2 ca = a.IsCircle ? a.Center : (Vector2)bounds.center;
            Vector2 pb = Geometry2D.ClosestPoint(b, ca);
            Vector2 pa = Geometry2D.ClosestPoint(a, pb);
            float d = (pb - pa).magnitude;
            if (Geometry2D.Overlap(a, b)) d = -d;
            return new ColliderDistance2D { pointA = pa, pointB = pb, distance = d, isValid = true };
        }

        public int GetContacts(List<Collider2D> colliders) => OverlapCollider(ContactFilter2D.noFilter, colliders);
        public int GetContacts(Collider2D[] colliders) => OverlapCollider(ContactFilter2D.noFilter, colliders);

        public int Raycast(Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity)
        {
            // This casts a thin ray from the collider's point nearest its bounds centre. Unity
            // casts the collider's whole shape along the direction.
            var hits = Physics2D.RaycastAll(ClosestPoint(bounds.center), direction, distance).Where(h => h.collider != this).ToArray();
            int n = Math.Min(results.Length, hits.Length);
            Array.Copy(hits, results, n);
            return n;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;

        public float radius { get => m_Radius; set => m_Radius = value; }

        internal override Shape2D WorldShape() => new Shape2D { IsCircle = true, Center = WorldPoint(Vector2.zero), Radius = m_Radius * ScaleFactor };
    }

    public enum SpriteTileMode { Continuous, Adaptive }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;
        [SerializeField] float m_EdgeRadius;

        public Vector2 size { get => m_Size; set => m_Size = value; }
        public float edgeRadius { get => m_EdgeRadius; set => m_EdgeRadius = value; }
        public bool autoTiling { get; set; }

        internal override Shape2D WorldShape()
        {
            // The edge radius is added to both half sizes, so the corners stay square. For
            // example, size (1, 1) with edge radius 0.1 gives a square of side 1.2. Unity rounds
            // the corners with that radius.
            float hx = m_Size.x / 2f + m_EdgeRadius, hy = m_Size.y / 2f + m_EdgeRadius;
            return new Shape2D
            {
                Closed = true,
                Points = new[] { WorldPoint(new Vector2(-hx, -hy)), WorldPoint(new Vector2(hx, -hy)), WorldPoint(new Vector2(hx, hy)), WorldPoint(new Vector2(-hx, hy)) }
            };
        }
    }

    public class CapsuleCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = new Vector2(0.5f, 1f);
        [SerializeField] CapsuleDirection2D m_Direction;

        public Vector2 size { get => m_Size; set => m_Size = value; }
        public CapsuleDirection2D direction { get => m_Direction; set => m_Direction = value; }

        internal override Shape2D WorldShape()
        {
            bool vertical = m_Direction == CapsuleDirection2D.Vertical;
            float r = (vertical ? m_Size.x : m_Size.y) / 2f;
            float half = Math.Max(0f, (vertical ? m_Size.y : m_Size.x) / 2f - r);
            // The capsule becomes a 14-point polygon made of two 7-point half circles. Unity uses
            // an exact capsule shape.
            var pts = new List<Vector2>();
            for (int i = 0; i <= 6; i++)
            {
                float a = Mathf.PI * i / 6f;
                pts.Add(vertical ? new Vector2(Mathf.Cos(a) * r, half + Mathf.Sin(a) * r) : new Vector2(half + Mathf.Sin(a) * r, -Mathf.Cos(a) * r));
            }
            for (int i = 0; i <= 6; i++)
            {
                float a = Mathf.PI + Mathf.PI * i / 6f;
                pts.Add(vertical ? new Vector2(Mathf.Cos(a) * r, -half + Mathf.Sin(a) * r) : new Vector2(-half + Mathf.Sin(a) * r, -Mathf.Cos(a) * r));
            }
            return new Shape2D { Closed = true, Points = pts.Select(WorldPoint).ToArray() };
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] List<Vector2Path> m_Paths = new List<Vector2Path> { new Vector2Path { points = new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } } };

        [Serializable]
        internal sealed class Vector2Path
        {
            public Vector2[] points = Array.Empty<Vector2>();
        }

        public Vector2[] points { get => m_Paths.Count > 0 ? m_Paths[0].points : Array.Empty<Vector2>(); set { if (m_Paths.Count == 0) m_Paths.Add(new Vector2Path()); m_Paths[0].points = value; } }
        public int pathCount { get => m_Paths.Count; set { while (m_Paths.Count < value) m_Paths.Add(new Vector2Path()); if (m_Paths.Count > value) m_Paths.RemoveRange(value, m_Paths.Count - value); } }
        public Vector2[] GetPath(int index) => m_Paths[index].points;
        public void SetPath(int index, Vector2[] points) { pathCount = Math.Max(pathCount, index + 1); m_Paths[index].points = points; }
        public void SetPath(int index, List<Vector2> points) => SetPath(index, points.ToArray());
        public int GetTotalPointCount() => m_Paths.Sum(p => p.points.Length);
        public bool autoTiling { get; set; }

        /// <summary>
        /// Only the first path is used for the shape. Unity's collider is made of all of its paths.
        /// </summary>
        internal override Shape2D WorldShape() => new Shape2D { Closed = true, Points = points.Select(WorldPoint).ToArray() };
    }

    public class EdgeCollider2D : Collider2D
    {
        [SerializeField] Vector2[] m_Points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
        [SerializeField] float m_EdgeRadius;

        public Vector2[] points { get => m_Points; set => m_Points = value; }
        public float edgeRadius { get => m_EdgeRadius; set => m_EdgeRadius = value; }
        public int pointCount => m_Points.Length;
        public int edgeCount => Math.Max(0, m_Points.Length - 1);
        public bool SetPoints(List<Vector2> points) { m_Points = points.ToArray(); return true; }

        /// <summary>
        /// The edge radius is not applied to the shape. Unity thickens the edges by it.
        /// </summary>
        internal override Shape2D WorldShape() => new Shape2D { Closed = false, Points = m_Points.Select(WorldPoint).ToArray() };
    }

    public class CompositeCollider2D : Collider2D
    {
        public enum GeometryType { Outlines, Polygons }
        public GeometryType geometryType { get; set; }
        public int pathCount => 0;
        /// <summary>
        /// This does nothing, and the composite's shape has no points, so the Overlap and Ray tests
        /// never find it. Unity builds the composite's geometry from the colliders that use it.
        /// </summary>
        public void GenerateGeometry() { }
        internal override Shape2D WorldShape() => new Shape2D { Closed = true, Points = Array.Empty<Vector2>() };
    }

    public class Effector2D : Behaviour
    {
        public bool useColliderMask { get; set; }
        public int colliderMask { get; set; } = -1;
    }

    public class PlatformEffector2D : Effector2D
    {
        public bool useOneWay { get; set; } = true;
        public float surfaceArc { get; set; } = 180f;
        public float rotationalOffset { get; set; }
        public bool useSideFriction { get; set; }
        public bool useSideBounce { get; set; }
    }

    public class AreaEffector2D : Effector2D
    {
        public float forceMagnitude { get; set; }
        public float forceAngle { get; set; }
    }

    public class PointEffector2D : Effector2D
    {
        public float forceMagnitude { get; set; }
    }

    [StandIn.System]
    public sealed class Rigidbody2D : Component
    {
        static readonly List<Rigidbody2D> s_Live = new List<Rigidbody2D>();
        internal static IReadOnlyList<Rigidbody2D> Live => s_Live;

        [SerializeField] RigidbodyType2D m_BodyType;
        [SerializeField] float m_Mass = 1f;
        [SerializeField] float m_Drag;
        [SerializeField] float m_AngularDrag = 0.05f;
        [SerializeField] float m_GravityScale = 1f;
        [SerializeField] RigidbodyConstraints2D m_Constraints;
        [SerializeField] bool m_Simulated = true;
        [SerializeField] bool m_UseFullKinematicContacts;
        /// <summary>
        /// Interpolation and collision detection mode are only stored. Each step moves the
        /// transform directly, and Move's MaxStep sub-steps apply whatever the mode. Unity smooths
        /// the transform between steps and sweeps Continuous bodies.
        /// </summary>
        [SerializeField] RigidbodyInterpolation2D m_Interpolation;
        [SerializeField] CollisionDetectionMode2D m_CollisionDetection;

        Vector2 m_Velocity;
        float m_AngularVelocity;
        Vector2? m_MoveTo;
        float? m_RotateTo;

        static Rigidbody2D()
        {
            Runtime.s_ResetHandlers.Add(() => s_Live.Clear());
        }

        internal override void StandInEnable() { if (!s_Live.Contains(this)) s_Live.Add(this); }
        internal override void StandInDisable() => s_Live.Remove(this);

        public RigidbodyType2D bodyType { get => m_BodyType; set => m_BodyType = value; }
        public bool isKinematic { get => m_BodyType == RigidbodyType2D.Kinematic; set => m_BodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public float mass { get => m_Mass; set => m_Mass = Math.Max(0.0001f, value); }
        public float drag { get => m_Drag; set => m_Drag = value; }
        public float linearDamping { get => m_Drag; set => m_Drag = value; }
        public float angularDrag { get => m_AngularDrag; set => m_AngularDrag = value; }
        public float angularDamping { get => m_AngularDrag; set => m_AngularDrag = value; }
        public float gravityScale { get => m_GravityScale; set => m_GravityScale = value; }
        public RigidbodyConstraints2D constraints { get => m_Constraints; set => m_Constraints = value; }
        public bool freezeRotation { get => (m_Constraints & RigidbodyConstraints2D.FreezeRotation) != 0; set => m_Constraints = value ? m_Constraints | RigidbodyConstraints2D.FreezeRotation : m_Constraints & ~RigidbodyConstraints2D.FreezeRotation; }
        public bool simulated { get => m_Simulated; set => m_Simulated = value; }
        public bool useFullKinematicContacts { get => m_UseFullKinematicContacts; set => m_UseFullKinematicContacts = value; }
        public bool useAutoMass { get; set; }
        public RigidbodyInterpolation2D interpolation { get => m_Interpolation; set => m_Interpolation = value; }
        public CollisionDetectionMode2D collisionDetectionMode { get => m_CollisionDetection; set => m_CollisionDetection = value; }
        public RigidbodySleepMode2D sleepMode { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
        public Vector2 linearVelocity { get => m_Velocity; set => m_Velocity = value; }
        public float linearVelocityX { get => m_Velocity.x; set => m_Velocity.x = value; }
        public float linearVelocityY { get => m_Velocity.y; set => m_Velocity.y = value; }
        public float angularVelocity { get => m_AngularVelocity; set => m_AngularVelocity = value; }
        public Vector2 centerOfMass { get; set; }
        public Vector2 worldCenterOfMass => (Vector2)transform.position + centerOfMass;
        public float inertia { get; set; } = 1f;
        public int attachedColliderCount => GetComponentsInChildren<Collider2D>().Length;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public float rotation
        {
            get => transform.eulerAngles.z;
            set => transform.rotation = Quaternion.Euler(0f, 0f, value);
        }

        public void MovePosition(Vector2 position) => m_MoveTo = position;
        public void MoveRotation(float angle) => m_RotateTo = angle;
        public void MoveRotation(Quaternion rotation) => m_RotateTo = rotation.eulerAngles.z;
        public void MovePositionAndRotation(Vector2 position, float angle) { m_MoveTo = position; m_RotateTo = angle; }

        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic) return;
            // The velocity changes at the call itself. Unity collects forces and changes the
            // velocity at the next simulation step, so reading velocity right after AddForce gives
            // a different value.
            m_Velocity += mode == ForceMode2D.Impulse ? force / m_Mass : force / m_Mass * Time.fixedDeltaTime;
        }
        public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode = ForceMode2D.Force) => AddForce(transform.TransformDirection(relativeForce), mode);
        /// <summary>
        /// The position is ignored, so no torque results. Unity adds the torque of a force applied
        /// away from the centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force) => AddForce(force, mode);
        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic) return;
            m_AngularVelocity += (mode == ForceMode2D.Impulse ? torque : torque * Time.fixedDeltaTime) / inertia * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Bodies never sleep here, and Sleep and WakeUp do nothing. Unity puts resting bodies to
        /// sleep and wakes them on contact or on change.
        /// </summary>
        public bool IsAwake() => true;
        public bool IsSleeping() => false;
        public void Sleep() { }
        public void WakeUp() { }
        public bool IsTouching(Collider2D collider) => GetComponentsInChildren<Collider2D>().Any(c => c.IsTouching(collider));
        public bool IsTouchingLayers(int layerMask = -1) => GetComponentsInChildren<Collider2D>().Any(c => c.IsTouchingLayers(layerMask));
        public bool OverlapPoint(Vector2 point) => GetComponentsInChildren<Collider2D>().Any(c => c.OverlapPoint(point));
        public Vector2 GetPoint(Vector2 point) => transform.InverseTransformPoint(point);
        public Vector2 GetRelativePoint(Vector2 relativePoint) => transform.TransformPoint(relativePoint);
        /// <summary>
        /// This returns the body's linear velocity for any point. Unity adds the part that comes
        /// from angular velocity about the centre of mass.
        /// </summary>
        public Vector2 GetPointVelocity(Vector2 point) => m_Velocity;
        public int GetContacts(List<Collider2D> colliders)
        {
            colliders.Clear();
            foreach (var c in GetComponentsInChildren<Collider2D>()) { var l = new List<Collider2D>(); c.GetContacts(l); colliders.AddRange(l); }
            return colliders.Count;
        }

        internal void Step(float dt)
        {
            if (!m_Simulated) return;
            if (m_MoveTo.HasValue || m_RotateTo.HasValue)
            {
                if (m_RotateTo.HasValue) rotation = m_RotateTo.Value;
                Vector2 moveTo = m_MoveTo ?? position;
                if ((m_Constraints & RigidbodyConstraints2D.FreezePositionX) != 0) moveTo.x = position.x;
                if ((m_Constraints & RigidbodyConstraints2D.FreezePositionY) != 0) moveTo.y = position.y;
                if (m_MoveTo.HasValue && m_BodyType == RigidbodyType2D.Dynamic) Physics2D.Move(this, moveTo - position);
                else if (m_MoveTo.HasValue) position = moveTo;
                m_MoveTo = null;
                m_RotateTo = null;
                return;
            }
            if (m_BodyType == RigidbodyType2D.Static) return;
            Vector2 v = m_Velocity;
            if (m_BodyType == RigidbodyType2D.Dynamic)
            {
                v += Physics2D.gravity * m_GravityScale * dt;
                if (m_Drag > 0f) v *= 1f / (1f + m_Drag * dt);
                if (m_AngularDrag > 0f) m_AngularVelocity *= 1f / (1f + m_AngularDrag * dt);
            }
            if ((m_Constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0f;
            if ((m_Constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0f;
            m_Velocity = v;
            if (m_BodyType == RigidbodyType2D.Dynamic) Physics2D.Move(this, v * dt);
            else if (v != Vector2.zero) position += v * dt;
            if ((m_Constraints & RigidbodyConstraints2D.FreezeRotation) == 0 && m_AngularVelocity != 0f) rotation += m_AngularVelocity * dt;
        }
    }

    /// <summary>
    /// Joints only hold their settings, and the simulation here never applies them. Unity
    /// constrains the connected bodies.
    /// </summary>
    public abstract class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
        public bool enableCollision { get; set; }
    }

    public sealed class DistanceJoint2D : Joint2D { public float distance { get; set; } }

    [StandIn.System]
    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;

        static readonly int[] s_LayerMasks = Enumerable.Repeat(-1, 32).ToArray();
        static readonly HashSet<(int, int)> s_IgnoredPairs = new HashSet<(int, int)>();
        static Dictionary<(int, int), (Collider2D a, Collider2D b, bool trigger)> s_Contacts = new Dictionary<(int, int), (Collider2D, Collider2D, bool)>();

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;
        public static bool callbacksOnDisable { get; set; } = true;
        /// <summary>
        /// This is only stored. The fixed step reads simulationMode alone, so setting this to false
        /// does not stop the simulation. In Unity it is mapped onto simulationMode.
        /// </summary>
        public static bool autoSyncTransforms { get; set; }
        public static bool autoSimulation { get; set; } = true;
        public static SimulationMode2D simulationMode { get; set; }
        public static int velocityIterations { get; set; } = 8;
        public static int positionIterations { get; set; } = 3;

        static Physics2D()
        {
            // This system steps only in FixedUpdate mode. In Unity, Update mode steps the world
            // once per frame, which this registration does not do.
            Runtime.s_FixedSystems.Add(() => { if (simulationMode == SimulationMode2D.FixedUpdate) Step(Time.fixedDeltaTime); });
            Runtime.s_ResetHandlers.Add(() =>
            {
                s_Contacts.Clear();
                s_IgnoredPairs.Clear();
                for (int i = 0; i < 32; i++) s_LayerMasks[i] = -1;
            });
        }

        // ---- the layer matrix ----

        public static void IgnoreLayerCollision(int layer1, int layer2) => IgnoreLayerCollision(layer1, layer2, true);
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (ignore) { s_LayerMasks[layer1] &= ~(1 << layer2); s_LayerMasks[layer2] &= ~(1 << layer1); }
            else { s_LayerMasks[layer1] |= 1 << layer2; s_LayerMasks[layer2] |= 1 << layer1; }
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (s_LayerMasks[layer1] & (1 << layer2)) == 0;
        public static int GetLayerCollisionMask(int layer) => s_LayerMasks[layer];
        public static void SetLayerCollisionMask(int layer, int layerMask) => s_LayerMasks[layer] = layerMask;

        static (int, int) Key(Collider2D a, Collider2D b) => a.GetInstanceID() < b.GetInstanceID() ? (a.GetInstanceID(), b.GetInstanceID()) : (b.GetInstanceID(), a.GetInstanceID());

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) => IgnoreCollision(collider1, collider2, true);
        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
        {
            if (ignore) s_IgnoredPairs.Add(Key(collider1, collider2)); else s_IgnoredPairs.Remove(Key(collider1, collider2));
        }
        public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2) => s_IgnoredPairs.Contains(Key(collider1, collider2));

        // ---- the simulation ----

        public static bool Simulate(float step)
        {
            Step(step);
            return true;
        }

        /// <summary>
        /// The body is empty because shapes are rebuilt from the transforms at each query and step,
        /// so there is nothing to sync. Unity pushes pending transform changes into the physics
        /// world.
        /// </summary>
        public static void SyncTransforms() { }

        static void Step(float dt)
        {
            var bodies = Rigidbody2D.Live.ToArray();
            foreach (var rb in bodies)
                if (!rb.m_Destroyed && rb.m_Live && rb.bodyType != RigidbodyType2D.Dynamic) rb.Step(dt);
            FindSolids();
            foreach (var rb in bodies)
                if (!rb.m_Destroyed && rb.m_Live && rb.bodyType == RigidbodyType2D.Dynamic) rb.Step(dt);
            UpdateContacts();
        }

        // ---- the collision response ----

        /// <summary>The longest move of a Dynamic body between two push-outs (thinner than the walls it meets), and the overlap
        /// a resting contact keeps (so that it still touches).</summary>
        const float MaxStep = 0.2f, Slop = 0.005f;

        static readonly List<(Collider2D collider, Shape2D shape, Rect box)> s_Blockers = new List<(Collider2D, Shape2D, Rect)>();
        static readonly Dictionary<Rigidbody2D, List<Collider2D>> s_SolidOf = new Dictionary<Rigidbody2D, List<Collider2D>>();

        /// <summary>Before the Dynamic bodies move: the solid colliders of Static and Kinematic bodies (or of no body) that stop
        /// them, where the others have moved to, and each Dynamic body's own solid colliders.</summary>
        static void FindSolids()
        {
            s_Blockers.Clear();
            s_SolidOf.Clear();
            foreach (var c in Collider2D.Live)
            {
                if (c.m_Destroyed || !c.m_Live || c.isTrigger) continue;
                var rb = c.attachedRigidbody;
                if (rb != null && !rb.simulated) continue;
                if (rb != null && rb.bodyType == RigidbodyType2D.Dynamic)
                {
                    if (!s_SolidOf.TryGetValue(rb, out var own)) s_SolidOf[rb] = own = new List<Collider2D>();
                    own.Add(c);
                }
                else
                {
                    var shape = c.WorldShape();
                    if (rb != null && rb.bodyType == RigidbodyType2D.Kinematic) s_Blockers.Insert(0, (c, shape, shape.Aabb));
                    else s_Blockers.Add((c, shape, shape.Aabb));
                }
            }
        }

        /// <summary>Moves a Dynamic body by delta, in steps no longer than MaxStep, each followed by the push out of what stops
        /// it; what is left of the move and of its velocity goes along what it meets, not into it.</summary>
        internal static void Move(Rigidbody2D body, Vector2 delta)
        {
            if (!s_SolidOf.TryGetValue(body, out var own) || s_Blockers.Count == 0)
            {
                if (delta != Vector2.zero) body.position += delta;
                return;
            }
            int steps = Math.Max(1, (int)Math.Ceiling(delta.magnitude / MaxStep));
            Vector2 step = delta / steps;
            for (int i = 0; i < steps; i++)
            {
                if (step != Vector2.zero) body.position += step;
                foreach (Vector2 normal in PushOut(body, own))
                {
                    float into = Vector2.Dot(step, normal);
                    if (into < 0f) step -= normal * into;
                    into = Vector2.Dot(body.velocity, normal);
                    if (into < 0f) body.velocity -= normal * into;
                }
            }
        }

        /// <summary>Pushes the body's solid colliders out of the blockers they overlap (of the walls only: the blockers of no
        /// body or a Static one), by the layer matrix; returns the normals of the surfaces it was pushed from. A Kinematic
        /// body's push goes in steps no longer than MaxStep, each followed by the push out of the walls, so that a body it
        /// pushes into a wall, in a corner too, stays on its own side of the wall (left overlapping the Kinematic body).</summary>
        static List<Vector2> PushOut(Rigidbody2D body, List<Collider2D> own, bool wallsOnly = false)
        {
            var normals = new List<Vector2>();
            for (int pass = 0; pass < 4; pass++)
            {
                bool pushed = false;
                foreach (var c in own)
                {
                    if (c.m_Destroyed || !c.m_Live) continue;
                    var shape = c.WorldShape();
                    Rect box = shape.Aabb;
                    foreach (var (blocker, blockerShape, blockerBox) in s_Blockers)
                    {
                        if (!box.Overlaps(blockerBox) || blocker.m_Destroyed || !blocker.m_Live || blocker.isTrigger) continue;
                        bool kinematic = blocker.attachedRigidbody != null && blocker.attachedRigidbody.bodyType == RigidbodyType2D.Kinematic;
                        if (wallsOnly && kinematic) continue;
                        if (GetIgnoreLayerCollision(c.gameObject.layer, blocker.gameObject.layer) || s_IgnoredPairs.Contains(Key(c, blocker))) continue;
                        Vector2 push = Geometry2D.Penetration(shape, blockerShape);
                        float depth = push.magnitude;
                        if (depth <= Slop) continue;
                        Vector2 normal = push / depth;
                        int steps = kinematic ? (int)Math.Ceiling((depth - Slop) / MaxStep) : 1;
                        for (int i = 0; i < steps; i++)
                        {
                            body.position += normal * ((depth - Slop) / steps);
                            if (kinematic) normals.AddRange(PushOut(body, own, wallsOnly: true));
                        }
                        normals.Add(normal);
                        pushed = true;
                        shape = c.WorldShape();
                        box = shape.Aabb;
                    }
                }
                if (!pushed) break;
            }
            return normals;
        }

        static bool Interacts(Collider2D a, Collider2D b, Rigidbody2D ra, Rigidbody2D rb, out bool trigger)
        {
            trigger = a.isTrigger || b.isTrigger;
            if (ra == null && rb == null) return false;
            if (ra != null && ReferenceEquals(ra, rb)) return false;
            if (ra != null && !ra.simulated || rb != null && !rb.simulated) return false;
            var ta = ra?.bodyType ?? RigidbodyType2D.Static;
            var tb = rb?.bodyType ?? RigidbodyType2D.Static;
            if (ta == RigidbodyType2D.Static && tb == RigidbodyType2D.Static) return false;
            if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) return false;
            if (s_IgnoredPairs.Contains(Key(a, b))) return false;
            if (trigger) return true;
            if (ta == RigidbodyType2D.Dynamic || tb == RigidbodyType2D.Dynamic) return true;
            return ra != null && ra.useFullKinematicContacts || rb != null && rb.useFullKinematicContacts;
        }

        static void UpdateContacts()
        {
            var colliders = Collider2D.Live.Where(c => !c.m_Destroyed && c.m_Live).ToArray();
            var shapes = new Shape2D[colliders.Length];
            var boxes = new Rect[colliders.Length];
            var bodies = new Rigidbody2D[colliders.Length];
            for (int i = 0; i < colliders.Length; i++)
            {
                shapes[i] = colliders[i].WorldShape();
                boxes[i] = shapes[i].Aabb;
                bodies[i] = colliders[i].attachedRigidbody;
            }
            var order = Enumerable.Range(0, colliders.Length).OrderBy(i => boxes[i].xMin).ToArray();
            var now = new Dictionary<(int, int), (Collider2D a, Collider2D b, bool trigger)>();
            for (int oi = 0; oi < order.Length; oi++)
            {
                int i = order[oi];
                for (int oj = oi + 1; oj < order.Length; oj++)
                {
                    int j = order[oj];
                    if (boxes[j].xMin > boxes[i].xMax) break;
                    if (boxes[j].yMin > boxes[i].yMax || boxes[j].yMax < boxes[i].yMin) continue;
                    if (!Interacts(colliders[i], colliders[j], bodies[i], bodies[j], out bool trigger)) continue;
                    if (!Geometry2D.Overlap(shapes[i], shapes[j])) continue;
                    now[Key(colliders[i], colliders[j])] = (colliders[i], colliders[j], trigger);
                }
            }
            var old = s_Contacts;
            s_Contacts = now;
            foreach (var pair in old)
                if (!now.ContainsKey(pair.Key)) Send(pair.Value, "Exit");
            foreach (var pair in now)
                Send(pair.Value, old.ContainsKey(pair.Key) ? "Stay" : "Enter");
        }

        static IEnumerable<GameObject> Receivers(Collider2D c)
        {
            if (c.m_Destroyed || c.gameObject == null || c.gameObject.m_Destroyed) yield break;
            yield return c.gameObject;
            var rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject) yield return rb.gameObject;
        }

        static void Send((Collider2D a, Collider2D b, bool trigger) contact, string phase)
        {
            var (a, b, trigger) = contact;
            // A collider disabled or deactivated by an earlier message of the same step gets no Enter or Stay (Unity sends it Exit).
            if (phase != "Exit" && (a.m_Destroyed || b.m_Destroyed || !a.m_Live || !b.m_Live)) return;
            if (phase == "Exit" && !callbacksOnDisable && (!a.m_Live || !b.m_Live)) return;
            Deliver(a, b, trigger, phase);
            Deliver(b, a, trigger, phase);
        }

        static void Deliver(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            foreach (var go in Receivers(self).ToList())
            {
                object arg;
                string message;
                if (trigger)
                {
                    message = "OnTrigger" + phase + "2D";
                    arg = other;
                }
                else
                {
                    message = "OnCollision" + phase + "2D";
                    Vector2 point = other.m_Destroyed ? (Vector2)self.transform.position : other.ClosestPoint(self.transform.position);
                    var rbSelf = self.attachedRigidbody;
                    var rbOther = other.attachedRigidbody;
                    arg = new Collision2D
                    {
                        m_Collider = other,
                        m_OtherCollider = self,
                        m_RelativeVelocity = (rbOther != null ? rbOther.velocity : Vector2.zero) - (rbSelf != null ? rbSelf.velocity : Vector2.zero),
                        m_Contacts = new[] { new ContactPoint2D { m_Point = point, m_Normal = ((Vector2)self.transform.position - point).normalized, m_Collider = other, m_OtherCollider = self } }
                    };
                }
                foreach (var mb in go.GetComponents<MonoBehaviour>())
                {
                    if (mb.m_Destroyed || !mb.m_Awoken) continue;
                    Messages.Call(mb, message, arg);
                }
            }
        }

        // ---- queries ----

        static bool Passes(Collider2D c, int layerMask, bool? hitTriggers = null)
        {
            if (c.m_Destroyed || !c.m_Live) return false;
            if ((layerMask & (1 << c.gameObject.layer)) == 0) return false;
            if (c.isTrigger && !(hitTriggers ?? queriesHitTriggers)) return false;
            return true;
        }

        static bool Passes(Collider2D c, ContactFilter2D filter) =>
            !c.m_Destroyed && c.m_Live && !filter.IsFilteringTrigger(c) && !filter.IsFilteringLayerMask(c.gameObject) && (filter.useTriggers || !c.isTrigger || queriesHitTriggers && !filter.isFiltering);

        static IEnumerable<Collider2D> Overlapping(Shape2D shape, Func<Collider2D, bool> pass)
        {
            Rect box = shape.Aabb;
            foreach (var c in Collider2D.Live.ToArray())
            {
                if (!pass(c)) continue;
                var s = c.WorldShape();
                if (!s.Aabb.Overlaps(box) && !(box.width == 0 && box.height == 0)) { if (!Geometry2D.Contains(s, box.center)) continue; }
                if (Geometry2D.Overlap(shape, s)) yield return c;
            }
        }

        static Shape2D Circle(Vector2 p, float r) => new Shape2D { IsCircle = true, Center = p, Radius = r };

        static Shape2D Box(Vector2 p, Vector2 size, float angle)
        {
            Quaternion q = Quaternion.Euler(0, 0, angle);
            Vector2 hx = q * new Vector3(size.x / 2f, 0, 0), hy = q * new Vector3(0, size.y / 2f, 0);
            return new Shape2D { Closed = true, Points = new[] { p - hx - hy, p + hx - hy, p + hx + hy, p - hx + hy } };
        }

        static int Fill<T>(IEnumerable<T> found, T[] results)
        {
            int n = 0;
            foreach (var f in found)
            {
                if (n >= results.Length) break;
                results[n++] = f;
            }
            return n;
        }

        static int Fill<T>(IEnumerable<T> found, List<T> results)
        {
            results.Clear();
            results.AddRange(found);
            return results.Count;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius) => OverlapCircle(point, radius, DefaultRaycastLayers);
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) => Overlapping(Circle(point, radius), c => Passes(c, layerMask)).FirstOrDefault();
        /// <summary>
        /// The depth arguments are ignored. Unity only returns colliders whose z position lies
        /// between them.
        /// </summary>
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask, float minDepth, float maxDepth = float.PositiveInfinity) => OverlapCircle(point, radius, layerMask);
        public static int OverlapCircle(Vector2 point, float radius, ContactFilter2D contactFilter, Collider2D[] results) => Fill(Overlapping(Circle(point, radius), c => Passes(c, contactFilter)), results);
        public static int OverlapCircle(Vector2 point, float radius, ContactFilter2D contactFilter, List<Collider2D> results) => Fill(Overlapping(Circle(point, radius), c => Passes(c, contactFilter)), results);
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) => OverlapCircleAll(point, radius, DefaultRaycastLayers);
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) => Overlapping(Circle(point, radius), c => Passes(c, layerMask)).ToArray();
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask, float minDepth, float maxDepth = float.PositiveInfinity) => OverlapCircleAll(point, radius, layerMask);
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers) => Fill(Overlapping(Circle(point, radius), c => Passes(c, layerMask)), results);

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers) => Overlapping(Box(point, size, angle), c => Passes(c, layerMask)).FirstOrDefault();
        public static int OverlapBox(Vector2 point, Vector2 size, float angle, ContactFilter2D contactFilter, Collider2D[] results) => Fill(Overlapping(Box(point, size, angle), c => Passes(c, contactFilter)), results);
        public static int OverlapBox(Vector2 point, Vector2 size, float angle, ContactFilter2D contactFilter, List<Collider2D> results) => Fill(Overlapping(Box(point, size, angle), c => Passes(c, contactFilter)), results);
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers) => Overlapping(Box(point, size, angle), c => Passes(c, layerMask)).ToArray();
        public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results, int layerMask = DefaultRaycastLayers) => Fill(Overlapping(Box(point, size, angle), c => Passes(c, layerMask)), results);

        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers) => OverlapAreaAll(pointA, pointB, layerMask).FirstOrDefault();
        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
            => Overlapping(Box((pointA + pointB) / 2f, new Vector2(Math.Abs(pointA.x - pointB.x), Math.Abs(pointA.y - pointB.y)), 0f), c => Passes(c, layerMask)).ToArray();

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) => OverlapPointAll(point, layerMask).FirstOrDefault();
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) => Collider2D.Live.ToArray().Where(c => Passes(c, layerMask) && c.OverlapPoint(point)).ToArray();
        public static int OverlapPoint(Vector2 point, ContactFilter2D contactFilter, Collider2D[] results) => Fill(Collider2D.Live.ToArray().Where(c => Passes(c, contactFilter) && c.OverlapPoint(point)), results);

        public static int OverlapCollider(Collider2D collider, ContactFilter2D contactFilter, Collider2D[] results) => collider.OverlapCollider(contactFilter, results);
        public static int OverlapCollider(Collider2D collider, ContactFilter2D contactFilter, List<Collider2D> results) => collider.OverlapCollider(contactFilter, results);
        public static bool IsTouching(Collider2D collider1, Collider2D collider2) => collider1.IsTouching(collider2);
        public static bool IsTouchingLayers(Collider2D collider, int layerMask = AllLayers) => collider.IsTouchingLayers(layerMask);
        public static ColliderDistance2D Distance(Collider2D colliderA, Collider2D colliderB) => colliderA.Distance(colliderB);

        static IEnumerable<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float distance, float radius, Func<Collider2D, bool> pass)
        {
            Vector2 dir = direction.normalized;
            if (dir == Vector2.zero) yield break;
            if (float.IsInfinity(distance)) distance = 100000f;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Collider2D.Live.ToArray())
            {
                if (!pass(c)) continue;
                var s = c.WorldShape();
                float d;
                Vector2 n;
                bool hit;
                if (radius <= 0f)
                {
                    hit = Geometry2D.Ray(s, origin, dir, distance, out d, out n);
                    if (hit && d == 0f && !queriesStartInColliders) hit = false;
                }
                else
                {
                    hit = false;
                    d = 0f;
                    n = -dir;
                    // The circle's first contact is found by sampling the path every stepLen, then
                    // halving 12 times between the last clear sample and the first overlapping
                    // one. With radius 0.5, stepLen is 0.25 and the final interval is 0.25/4096,
                    // about 0.00006. Unity computes the exact time of impact.
                    float stepLen = Math.Max(radius * 0.5f, 0.02f);
                    for (float t = 0f; t <= distance + 1e-4f; t += stepLen)
                    {
                        if (!Geometry2D.Overlap(Circle(origin + dir * t, radius), s)) continue;
                        float lo = Math.Max(0f, t - stepLen), hi = t;
                        for (int k = 0; k < 12 && t > 0f; k++)
                        {
                            float mid = (lo + hi) / 2f;
                            if (Geometry2D.Overlap(Circle(origin + dir * mid, radius), s)) hi = mid; else lo = mid;
                        }
                        d = t > 0f ? hi : 0f;
                        Vector2 centre = origin + dir * d;
                        Vector2 cp = Geometry2D.ClosestPoint(s, centre);
                        n = (centre - cp).sqrMagnitude > 1e-12f ? (centre - cp).normalized : -dir;
                        hit = !(d == 0f && !queriesStartInColliders);
                        break;
                    }
                }
                if (!hit) continue;
                Vector2 p = radius <= 0f ? origin + dir * d : Geometry2D.ClosestPoint(s, origin + dir * d);
                hits.Add(new RaycastHit2D { m_Collider = c, m_Distance = d, m_Point = p, m_Normal = n, m_Centroid = origin + dir * d, m_Fraction = distance > 0 ? d / distance : 0f });
            }
            foreach (var h in hits.OrderBy(h => h.m_Distance)) yield return h;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => Raycast(origin, direction, distance, DefaultRaycastLayers);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => Cast(origin, direction, distance, 0f, c => Passes(c, layerMask)).FirstOrDefault();
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth = float.PositiveInfinity) => Raycast(origin, direction, distance, layerMask);
        public static int Raycast(Vector2 origin, Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance = float.PositiveInfinity) => Fill(Cast(origin, direction, distance, 0f, c => Passes(c, contactFilter)), results);
        public static int Raycast(Vector2 origin, Vector2 direction, ContactFilter2D contactFilter, List<RaycastHit2D> results, float distance = float.PositiveInfinity) => Fill(Cast(origin, direction, distance, 0f, c => Passes(c, contactFilter)), results);
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, distance, 0f, c => Passes(c, layerMask)).ToArray();
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Fill(Cast(origin, direction, distance, 0f, c => Passes(c, layerMask)), results);

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers) => Raycast(start, end - start, (end - start).magnitude, layerMask);
        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers) => RaycastAll(start, end - start, (end - start).magnitude, layerMask);
        public static int Linecast(Vector2 start, Vector2 end, ContactFilter2D contactFilter, RaycastHit2D[] results) => Raycast(start, end - start, contactFilter, results, (end - start).magnitude);

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, distance, radius, c => Passes(c, layerMask)).FirstOrDefault();
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth = float.PositiveInfinity) => CircleCast(origin, radius, direction, distance, layerMask);
        public static int CircleCast(Vector2 origin, float radius, Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance = float.PositiveInfinity) => Fill(Cast(origin, direction, distance, radius, c => Passes(c, contactFilter)), results);
        public static int CircleCast(Vector2 origin, float radius, Vector2 direction, ContactFilter2D contactFilter, List<RaycastHit2D> results, float distance = float.PositiveInfinity) => Fill(Cast(origin, direction, distance, radius, c => Passes(c, contactFilter)), results);
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, distance, radius, c => Passes(c, layerMask)).ToArray();
        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Fill(Cast(origin, direction, distance, radius, c => Passes(c, layerMask)), results);

        /// <summary>
        /// The box is cast as a circle with radius half its longer side, and the angle is ignored.
        /// For example, size (2, 1) gives radius 1. Unity casts the rotated box.
        /// </summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, distance, Math.Max(size.x, size.y) / 2f, c => Passes(c, layerMask)).FirstOrDefault();
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, distance, Math.Max(size.x, size.y) / 2f, c => Passes(c, layerMask)).ToArray();
        /// <summary>
        /// The capsule is cast as BoxCast's circle, and its direction is ignored. Unity casts the
        /// capsule shape.
        /// </summary>
        public static RaycastHit2D CapsuleCast(Vector2 origin, Vector2 size, CapsuleDirection2D capsuleDirection, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => BoxCast(origin, size, angle, direction, distance, layerMask);
    }
}
