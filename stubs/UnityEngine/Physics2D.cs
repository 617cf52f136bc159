// Stand-in for the Unity engine's 2D physics (UnityEngine.Physics2D, RaycastHit2D): collider queries and a plain fixed step (gravity, forces, stop on contact, joints that keep their anchors together) with trigger and collision messages, and the layer collision matrix.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance, float fraction)
        {
            this.collider = collider; this.point = point; this.normal = normal; this.distance = distance; this.fraction = fraction;
        }
        public Collider2D collider { get; }
        public Vector2 point { get; }
        public Vector2 normal { get; }
        public float distance { get; }
        public float fraction { get; }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static partial class Physics2D
    {
        public const int AllLayers = -1;
        public const int DefaultRaycastLayers = ~(1 << 2);
        /// <summary>How close two solid colliders count as touching.</summary>
        const float Skin = 0.02f;
        /// <summary>Penetration a moving body may end up with before it counts as overlapping.</summary>
        const float Slop = 0.001f;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        // ---- the layer collision matrix (the project's 2D physics settings) ------------------

        static readonly HashSet<(int, int)> s_ignoredLayers = new HashSet<(int, int)>();
        static (int, int) LayerPair(int a, int b) { return a < b ? (a, b) : (b, a); }

        /// <summary>Colliders on the two layers neither stop each other nor exchange contact or trigger messages.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) s_ignoredLayers.Add(LayerPair(layer1, layer2)); else s_ignoredLayers.Remove(LayerPair(layer1, layer2));
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return s_ignoredLayers.Contains(LayerPair(layer1, layer2)); }
        static bool Ignored(Entry a, Entry b) { return s_ignoredLayers.Count > 0 && GetIgnoreLayerCollision(a.Col.gameObject.layer, b.Col.gameObject.layer); }
        internal static void Reset() { s_ignoredLayers.Clear(); }

        // ---- queries ---------------------------------------------------------------------------

        static IEnumerable<Collider2D> Live(int layerMask)
        {
            foreach (GameObject go in Engine.AllSceneObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Component c in go.Components.ToList())
                    if (c is Collider2D col && col.enabled && !col.IsDestroyed) yield return col;
            }
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) { return OverlapCircleAll(point, radius, DefaultRaycastLayers); }
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            Shape probe = Shape.Circle(point, radius);
            return Live(layerMask).Where(c => c.WorldShapes().Any(s => Geometry.Collide(probe, s).Sep <= 0f)).ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point) { return OverlapPoint(point, DefaultRaycastLayers); }
        public static Collider2D OverlapPoint(Vector2 point, int layerMask) { return Live(layerMask).FirstOrDefault(c => c.OverlapPoint(point)); }
        public static Collider2D[] OverlapPointAll(Vector2 point) { return Live(DefaultRaycastLayers).Where(c => c.OverlapPoint(point)).ToArray(); }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction.normalized, distance, layerMask);
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end) { return Linecast(start, end, DefaultRaycastLayers); }
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            float length = (end - start).magnitude;
            if (length < 1e-6f)
            {
                Collider2D c = OverlapPoint(start, layerMask);
                return c == null ? new RaycastHit2D() : new RaycastHit2D(c, start, Vector2.zero, 0f, 0f);
            }
            return Cast(start, (end - start) / length, length, layerMask);
        }

        /// <summary>Every collider the line meets, nearest first.</summary>
        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask)
        {
            float length = (end - start).magnitude;
            return CastAll(start, length < 1e-6f ? Vector2.right : (end - start) / length, length, layerMask);
        }

        static RaycastHit2D Cast(Vector2 origin, Vector2 dir, float maxDistance, int layerMask)
        {
            return CastAll(origin, dir, maxDistance, layerMask).FirstOrDefault();
        }

        /// <summary>Each collider's nearest hit along the ray, nearest first (ties in collider order).</summary>
        static RaycastHit2D[] CastAll(Vector2 origin, Vector2 dir, float maxDistance, int layerMask)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            if (dir.sqrMagnitude == 0f) return hits.ToArray();
            foreach (Collider2D c in Live(layerMask))
            {
                float bestT = float.PositiveInfinity;
                Vector2 bestN = Vector2.zero;
                foreach (Shape s in c.WorldShapes())
                    if (Geometry.Ray(s, origin, dir, maxDistance, out float t, out Vector2 n) && t < bestT) { bestT = t; bestN = n; }
                float fraction = float.IsInfinity(maxDistance) || maxDistance <= 0f ? 0f : bestT / maxDistance;
                if (!float.IsInfinity(bestT)) hits.Add(new RaycastHit2D(c, origin + dir * bestT, bestN, bestT, fraction));
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        // ---- simulation ------------------------------------------------------------------------

        /// <summary>An enabled collider on an active object, with its world shapes for the current step.</summary>
        sealed class Entry
        {
            public Collider2D Col;
            public Rigidbody2D Body;
            public bool Trigger;
            public List<Shape> Shapes;
            public Vector2 Min, Max;
            public Entry(Collider2D col) { Col = col; Body = col.attachedRigidbody; Trigger = col.isTrigger; Refresh(); }
            public void Refresh()
            {
                Shapes = Col.WorldShapes();
                Min = new Vector2(float.MaxValue, float.MaxValue); Max = new Vector2(float.MinValue, float.MinValue);
                foreach (Shape s in Shapes) { Min = Geometry.Min(Min, s.Min); Max = Geometry.Max(Max, s.Max); }
            }
        }

        sealed class Pair
        {
            public Collider2D A, B;
            public Rigidbody2D BodyA, BodyB;
            public bool Trigger;
            public Contact Contact;
        }

        static Dictionary<(int, int, bool), Pair> s_pairs = new Dictionary<(int, int, bool), Pair>();

        internal static void Simulate(float dt)
        {
            List<Entry> entries = new List<Entry>();
            List<Rigidbody2D> bodies = new List<Rigidbody2D>();
            List<AnchoredJoint2D> joints = new List<AnchoredJoint2D>();
            foreach (GameObject go in Engine.AllSceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.Components)
                {
                    if (c.IsDestroyed) continue;
                    if (c is Rigidbody2D rb) bodies.Add(rb);
                    else if (c is Collider2D col && col.enabled) entries.Add(new Entry(col));
                    else if (c is AnchoredJoint2D joint && joint.enabled) joints.Add(joint);
                }
            }
            foreach (Rigidbody2D rb in bodies) Integrate(rb, dt, entries);
            Hold(joints, dt, true);
            foreach (Rigidbody2D rb in bodies) Move(rb, dt, entries);
            // A body that the move stopped stops what is held to it too.
            Hold(joints, dt, false);
            Contacts(entries);
        }

        /// <summary>
        /// Keeps each joint's two anchor points together: before the bodies move, the ones that can move share one velocity
        /// and are steered onto each other (by their masses), so that their move brings the anchors together as far as
        /// obstacles let it. Without a connected body the anchor is held to its point in the world. A few passes settle chains.
        /// Unsteered, the bodies only share their velocities.
        /// </summary>
        static void Hold(List<AnchoredJoint2D> joints, float dt, bool steer)
        {
            Dictionary<Rigidbody2D, Vector2> shift = new Dictionary<Rigidbody2D, Vector2>();
            Func<Rigidbody2D, Vector2> shifted = rb => shift.TryGetValue(rb, out Vector2 s) ? s : Vector2.zero;
            Func<Rigidbody2D, Vector2, Vector2> ahead = (rb, local) => (Vector2)rb.transform.TransformPoint(local) + rb.velocity * dt + shifted(rb);
            // Any enabled AnchoredJoint2D is handled here as a rigid pin, whatever its subclass.
            // Its anchors are pulled fully together and the two bodies share one velocity, with no
            // spring, distance range, limits, motor or breaking; Unity gives each joint type its
            // own constraint and solves it softly.
            for (int pass = 0; pass < 8 && joints.Count > 0; pass++)
                foreach (AnchoredJoint2D joint in joints)
                {
                    Rigidbody2D a = joint.GetComponent<Rigidbody2D>(), b = joint.connectedBody;
                    if (a == null || (b != null && (b.IsDestroyed || !b.gameObject.activeInHierarchy))) continue;
                    float wa = Dynamic(a) ? 1f / Mathf.Max(a.mass, 0.0001f) : 0f, wb = Dynamic(b) ? 1f / Mathf.Max(b.mass, 0.0001f) : 0f;
                    if (wa + wb == 0f) continue;
                    Vector2 v = wa == 0f ? a.velocity : wb == 0f ? (b != null ? b.velocity : Vector2.zero) : (a.velocity * a.mass + b.velocity * b.mass) / (a.mass + b.mass);
                    if (wa > 0f) a.velocity = v;
                    if (wb > 0f) b.velocity = v;
                    if (!steer) continue;
                    Vector2 gap = (b != null ? ahead(b, joint.connectedAnchor) : joint.connectedAnchor) - ahead(a, joint.anchor);
                    if (wa > 0f) shift[a] = shifted(a) + gap * (wa / (wa + wb));
                    if (wb > 0f) shift[b] = shifted(b) - gap * (wb / (wa + wb));
                }
            foreach (KeyValuePair<Rigidbody2D, Vector2> s in shift)
            {
                s.Key.MoveTarget = s.Key.position + s.Key.velocity * dt + s.Value;
                s.Key.StepVelocity = s.Key.velocity;
            }
        }

        static void Integrate(Rigidbody2D rb, float dt, List<Entry> entries)
        {
            if (!rb.isKinematic)
            {
                float mass = Mathf.Max(rb.mass, 0.0001f);
                Vector2 v = rb.velocity + (gravity * rb.gravityScale + rb.Force / mass) * dt;
                rb.velocity = v * (1f / (1f + Mathf.Max(rb.drag, 0f) * dt));
                float w = 0f;
                if (!rb.freezeRotation)
                {
                    w = rb.angularVelocity;
                    if (rb.Torque != 0f) w += rb.Torque / Inertia(rb, mass, entries) * dt * Mathf.Rad2Deg;
                    w *= 1f / (1f + Mathf.Max(rb.angularDrag, 0f) * dt);
                }
                rb.angularVelocity = w;
            }
            rb.Force = Vector2.zero;
            rb.Torque = 0f;
            rb.StepVelocity = rb.velocity;
        }

        /// <summary>Rotational inertia of the rectangle spanned by the body's colliders, about the body's position.</summary>
        static float Inertia(Rigidbody2D rb, float mass, List<Entry> entries)
        {
            Vector2 mn = new Vector2(float.MaxValue, float.MaxValue), mx = new Vector2(float.MinValue, float.MinValue);
            foreach (Entry e in entries)
                if (ReferenceEquals(e.Body, rb) && e.Shapes.Count > 0) { mn = Geometry.Min(mn, e.Min); mx = Geometry.Max(mx, e.Max); }
            if (mn.x > mx.x) return mass * 0.1f;
            // Inertia comes from the axis-aligned box around the body's colliders plus that box's
            // offset from the body, by the parallel-axis rule; Unity computes it from the collider
            // shapes and their density instead.
            Vector2 size = mx - mn, arm = (mn + mx) * 0.5f - rb.position;
            return Mathf.Max(mass * (size.sqrMagnitude / 12f + arm.sqrMagnitude), 0.0001f);
        }

        static void Move(Rigidbody2D rb, float dt, List<Entry> entries)
        {
            if (rb.IsDestroyed || !rb.gameObject.activeInHierarchy) return;
            Transform t = rb.transform;
            Vector3 start = t.position;
            Quaternion startRot = t.rotation;
            Vector2 disp = rb.MoveTarget.HasValue ? rb.MoveTarget.Value - (Vector2)start : rb.velocity * dt;
            rb.MoveTarget = null;
            float turn = rb.freezeRotation ? 0f : rb.angularVelocity * dt;
            if (disp.sqrMagnitude == 0f && turn == 0f) return;

            List<Entry> moved = entries.Where(e => e.Col.transform.IsChildOf(t)).ToList();
            List<Entry> solid = moved.Where(e => ReferenceEquals(e.Body, rb) && !e.Trigger).ToList();
            Action<float> place = f =>
            {
                t.position = new Vector3(start.x + disp.x * f, start.y + disp.y * f, start.z);
                t.rotation = Quaternion.Euler(0f, 0f, turn * f) * startRot;
                foreach (Entry e in moved) e.Refresh();
            };
            if (rb.isKinematic || solid.Count == 0) { place(1f); return; }

            // Obstacles: solid colliders of other bodies (or static) that this body does not overlap already.
            Vector2 mn = new Vector2(float.MaxValue, float.MaxValue), mx = new Vector2(float.MinValue, float.MinValue);
            foreach (Entry e in solid) { mn = Geometry.Min(mn, e.Min); mx = Geometry.Max(mx, e.Max); }
            List<Entry> others = entries.Where(o => !o.Trigger && !ReferenceEquals(o.Body, rb) && !moved.Contains(o) && !solid.Any(m => Ignored(m, o))).ToList();
            HashSet<Entry> already = new HashSet<Entry>(others.Where(o => Geometry.Overlaps(o.Min, o.Max, mn, mx, 0f) && Hits(solid, o)));
            place(1f);
            foreach (Entry e in solid) { mn = Geometry.Min(mn, e.Min); mx = Geometry.Max(mx, e.Max); }
            float sweep = Mathf.Abs(turn) * Mathf.Deg2Rad * Mathf.Max(mx.x - mn.x, mx.y - mn.y);
            List<Entry> obstacles = others.Where(o => !already.Contains(o) && Geometry.Overlaps(o.Min, o.Max, mn, mx, sweep + Slop)).ToList();
            Func<bool> blocked = () => obstacles.Any(o => Hits(solid, o));
            if (obstacles.Count == 0 || !blocked()) return;
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 8; i++)
            {
                float mid = (lo + hi) * 0.5f;
                place(mid);
                if (blocked()) hi = mid; else lo = mid;
            }
            // A blocked body goes back to the last free fraction found by the eight halvings and
            // loses all linear and angular velocity, so an impact gives no bounce, friction,
            // sliding or spin; Unity resolves contacts with impulses that allow these.
            place(lo);
            rb.velocity = Vector2.zero;
            rb.angularVelocity = 0f;
        }

        static bool Hits(List<Entry> mine, Entry other)
        {
            foreach (Entry m in mine)
                if (Geometry.Overlaps(m.Min, m.Max, other.Min, other.Max, 0f) && Collide(m, other).Sep < -Slop) return true;
            return false;
        }

        static Contact Collide(Entry a, Entry b)
        {
            Contact best = new Contact { Sep = float.PositiveInfinity };
            foreach (Shape sa in a.Shapes)
                foreach (Shape sb in b.Shapes)
                {
                    Contact c = Geometry.Collide(sa, sb);
                    if (c.Sep < best.Sep) best = c;
                }
            return best;
        }

        static bool Dynamic(Rigidbody2D rb) { return !ReferenceEquals(rb, null) && !rb.isKinematic; }

        static void Contacts(List<Entry> entries)
        {
            Dictionary<(int, int, bool), Pair> now = new Dictionary<(int, int, bool), Pair>();
            for (int i = 0; i < entries.Count; i++)
                for (int j = i + 1; j < entries.Count; j++)
                {
                    Entry a = entries[i], b = entries[j];
                    if (ReferenceEquals(a.Body, b.Body)) continue; // both static, or the same body
                    if (Ignored(a, b)) continue;
                    bool trigger = a.Trigger || b.Trigger;
                    if (!trigger && !Dynamic(a.Body) && !Dynamic(b.Body)) continue; // kinematic/static pairs do not touch
                    if (!Geometry.Overlaps(a.Min, a.Max, b.Min, b.Max, trigger ? 0f : Skin)) continue;
                    if (a.Col.Serial > b.Col.Serial) { Entry s = a; a = b; b = s; }
                    Contact c = Collide(a, b);
                    if (trigger ? c.Sep >= 0f : c.Sep > Skin) continue;
                    now[(a.Col.Serial, b.Col.Serial, trigger)] = new Pair { A = a.Col, B = b.Col, BodyA = a.Body, BodyB = b.Body, Trigger = trigger, Contact = c };
                }
            List<Pair> exits = s_pairs.Where(p => !now.ContainsKey(p.Key) && !p.Value.A.IsDestroyed && !p.Value.B.IsDestroyed).Select(p => p.Value).ToList();
            List<KeyValuePair<Pair, bool>> current = now.Select(p => new KeyValuePair<Pair, bool>(p.Value, s_pairs.ContainsKey(p.Key))).ToList();
            s_pairs = now;
            foreach (Pair p in exits) Dispatch(p, p.Trigger ? "OnTriggerExit2D" : "OnCollisionExit2D", false);
            // A body that comes into contact stops moving into the other before the contact is reported, as after a
            // solver step (a callback that makes it kinematic must not leave it drifting on).
            foreach (KeyValuePair<Pair, bool> p in current)
                if (!p.Value && !p.Key.Trigger) { Halt(p.Key.BodyA, p.Key.Contact.N); Halt(p.Key.BodyB, -p.Key.Contact.N); }
            // Ongoing collisions send no OnCollisionStay2D, and only trigger pairs get a stay
            // message each step; Unity also calls OnCollisionStay2D for every collision that
            // continues.
            foreach (KeyValuePair<Pair, bool> p in current)
            {
                if (!p.Value) Dispatch(p.Key, p.Key.Trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", true);
                else if (p.Key.Trigger) Dispatch(p.Key, "OnTriggerStay2D", false);
            }
        }

        /// <summary>Takes away the part of a dynamic body's velocity that goes along the normal, toward the other collider.</summary>
        static void Halt(Rigidbody2D rb, Vector2 towardOther)
        {
            if (!Dynamic(rb)) return;
            float into = Vector2.Dot(rb.velocity, towardOther);
            if (into > 0f) rb.velocity -= towardOther * into;
        }

        static void Dispatch(Pair p, string message, bool withContacts)
        {
            Send(p.A, message, p.Trigger ? (object)p.B : Describe(p.B, p.BodyB, p.A, p.BodyA, -p.Contact.N, p.Contact, withContacts));
            Send(p.B, message, p.Trigger ? (object)p.A : Describe(p.A, p.BodyA, p.B, p.BodyB, p.Contact.N, p.Contact, withContacts));
        }

        static Collision2D Describe(Collider2D other, Rigidbody2D otherBody, Collider2D own, Rigidbody2D ownBody, Vector2 normal, Contact c, bool withContacts)
        {
            ContactPoint2D[] points = new ContactPoint2D[withContacts ? c.Count : 0];
            for (int i = 0; i < points.Length; i++) points[i] = new ContactPoint2D(i == 0 ? c.P1 : c.P2, normal, other, own);
            Vector2 ownV = ReferenceEquals(ownBody, null) ? Vector2.zero : ownBody.StepVelocity;
            Vector2 otherV = ReferenceEquals(otherBody, null) ? Vector2.zero : otherBody.StepVelocity;
            return new Collision2D { rigidbody = otherBody, collider = other, otherCollider = own, contacts = points, relativeVelocity = ownV - otherV };
        }

        /// <summary>Sends to the collider's object and, if different, to its rigidbody's object.</summary>
        static void Send(Collider2D receiver, string message, object value)
        {
            if (receiver.IsDestroyed) return;
            GameObject go = receiver.gameObject;
            Rigidbody2D rb = receiver.attachedRigidbody;
            if (go.activeInHierarchy) Messages.Send(go, message, value);
            if (rb != null && rb.gameObject != go && rb.gameObject.activeInHierarchy) Messages.Send(rb.gameObject, message, value);
        }
    }

    /// <summary>A convex world-space shape: a circle, or a polygon wound counter-clockwise with outward edge normals.</summary>
    internal sealed class Shape
    {
        public bool IsCircle;
        public Vector2 C;
        public float R;
        public Vector2[] P, N;
        public Vector2 Min, Max;

        public static Shape Circle(Vector2 c, float r)
        {
            return new Shape { IsCircle = true, C = c, R = r, Min = new Vector2(c.x - r, c.y - r), Max = new Vector2(c.x + r, c.y + r) };
        }

        /// <summary>The convex hull of the points (monotone chain); a single point becomes a circle of radius 0.</summary>
        public static Shape Polygon(IList<Vector2> points)
        {
            List<Vector2> p = new List<Vector2>(points);
            p.Sort((u, v) => u.x != v.x ? u.x.CompareTo(v.x) : u.y.CompareTo(v.y));
            Vector2[] h = new Vector2[2 * p.Count + 1];
            int k = 0;
            for (int i = 0; i < p.Count; i++) { while (k >= 2 && Geometry.Cross(h[k - 1] - h[k - 2], p[i] - h[k - 2]) <= 0f) k--; h[k++] = p[i]; }
            for (int i = p.Count - 2, lower = k + 1; i >= 0; i--) { while (k >= lower && Geometry.Cross(h[k - 1] - h[k - 2], p[i] - h[k - 2]) <= 0f) k--; h[k++] = p[i]; }
            List<Vector2> hull = h.Take(Math.Max(1, k - 1)).ToList();
            if (hull.Count == 2 && (hull[0] - hull[1]).sqrMagnitude < 1e-12f) hull.RemoveAt(1);
            if (hull.Count == 1) return Circle(hull[0], 0f);
            Shape s = new Shape { P = hull.ToArray(), N = new Vector2[hull.Count], Min = hull[0], Max = hull[0] };
            for (int i = 0; i < s.P.Length; i++)
            {
                Vector2 e = s.P[(i + 1) % s.P.Length] - s.P[i];
                s.N[i] = new Vector2(e.y, -e.x).normalized;
                s.Min = Geometry.Min(s.Min, s.P[i]); s.Max = Geometry.Max(s.Max, s.P[i]);
            }
            return s;
        }
    }

    /// <summary>Separation (negative when overlapping), normal from A to B and up to two points between the shapes.</summary>
    internal struct Contact
    {
        public float Sep;
        public Vector2 N, P1, P2;
        public int Count;
    }

    internal static class Geometry
    {
        public static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }
        public static Vector2 Min(Vector2 a, Vector2 b) { return new Vector2(Math.Min(a.x, b.x), Math.Min(a.y, b.y)); }
        public static Vector2 Max(Vector2 a, Vector2 b) { return new Vector2(Math.Max(a.x, b.x), Math.Max(a.y, b.y)); }
        public static bool Overlaps(Vector2 amin, Vector2 amax, Vector2 bmin, Vector2 bmax, float margin)
        {
            return amin.x <= bmax.x + margin && bmin.x <= amax.x + margin && amin.y <= bmax.y + margin && bmin.y <= amax.y + margin;
        }

        public static bool Contains(Shape s, Vector2 p)
        {
            if (s.IsCircle) return (p - s.C).sqrMagnitude <= s.R * s.R;
            if (s.P.Length < 3) return false;
            for (int i = 0; i < s.P.Length; i++) if (Vector2.Dot(s.N[i], p - s.P[i]) > 1e-6f) return false;
            return true;
        }

        public static Contact Collide(Shape a, Shape b)
        {
            if (a.IsCircle && b.IsCircle)
            {
                Vector2 d = b.C - a.C;
                float dist = d.magnitude;
                Vector2 n = dist > 1e-6f ? d / dist : Vector2.up;
                float sep = dist - a.R - b.R;
                return new Contact { Sep = sep, N = n, P1 = a.C + n * (a.R + sep * 0.5f), Count = 1 };
            }
            if (a.IsCircle) { Contact c = CirclePolygon(a, b); c.N = -c.N; return c; }
            if (b.IsCircle) return CirclePolygon(b, a);
            return Polygons(a, b);
        }

        /// <summary>Normal points from the polygon to the circle.</summary>
        static Contact CirclePolygon(Shape c, Shape p)
        {
            float maxS = float.NegativeInfinity;
            int edge = 0;
            for (int i = 0; i < p.P.Length; i++)
            {
                float s = Vector2.Dot(p.N[i], c.C - p.P[i]);
                if (s > maxS) { maxS = s; edge = i; }
            }
            Vector2 n, q;
            float sep;
            if (maxS <= 0f && p.P.Length >= 3)
            {
                n = p.N[edge]; q = c.C - n * maxS; sep = maxS - c.R;
            }
            else
            {
                q = p.P[0];
                float best = float.PositiveInfinity;
                for (int i = 0; i < p.P.Length; i++)
                {
                    Vector2 a = p.P[i], e = p.P[(i + 1) % p.P.Length] - a;
                    float t = e.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(c.C - a, e) / e.sqrMagnitude) : 0f;
                    Vector2 x = a + e * t;
                    float d2 = (c.C - x).sqrMagnitude;
                    if (d2 < best) { best = d2; q = x; }
                }
                float dist = Mathf.Sqrt(best);
                n = dist > 1e-6f ? (c.C - q) / dist : p.N[edge];
                sep = dist - c.R;
            }
            return new Contact { Sep = sep, N = n, P1 = (q + c.C - n * c.R) * 0.5f, Count = 1 };
        }

        static float MaxSeparation(Shape a, Shape b, out int edge)
        {
            float best = float.NegativeInfinity;
            edge = 0;
            for (int i = 0; i < a.P.Length; i++)
            {
                float s = float.PositiveInfinity;
                foreach (Vector2 v in b.P) s = Math.Min(s, Vector2.Dot(a.N[i], v - a.P[i]));
                if (s > best) { best = s; edge = i; }
            }
            return best;
        }

        /// <summary>SAT on both polygons' edge normals; contact points by clipping the incident edge to the reference edge.</summary>
        static Contact Polygons(Shape a, Shape b)
        {
            float sa = MaxSeparation(a, b, out int ea), sb = MaxSeparation(b, a, out int eb);
            bool flip = sb > sa + 1e-4f;
            Shape rf = flip ? b : a, inc = flip ? a : b;
            int e = flip ? eb : ea;
            Vector2 n = rf.N[e], v1 = rf.P[e], v2 = rf.P[(e + 1) % rf.P.Length];
            int k = 0;
            for (int i = 1; i < inc.N.Length; i++) if (Vector2.Dot(inc.N[i], n) < Vector2.Dot(inc.N[k], n)) k = i;
            Vector2 w1 = inc.P[k], w2 = inc.P[(k + 1) % inc.P.Length], t = (v2 - v1).normalized;
            Contact c = new Contact { Sep = Math.Max(sa, sb), N = flip ? -n : n };
            if (!Clip(ref w1, ref w2, t, Vector2.Dot(t, v1)) || !Clip(ref w1, ref w2, -t, -Vector2.Dot(t, v2)))
            {
                // Fallback: the incident polygon's deepest vertex.
                w1 = inc.P[0];
                foreach (Vector2 v in inc.P) if (Vector2.Dot(n, v) < Vector2.Dot(n, w1)) w1 = v;
                w2 = w1;
            }
            float d1 = Vector2.Dot(n, w1 - v1), d2 = Vector2.Dot(n, w2 - v1), dmin = Math.Min(d1, d2);
            Vector2 p1 = w1 - n * (d1 * 0.5f), p2 = w2 - n * (d2 * 0.5f);
            if (d1 > dmin + 0.02f) { c.P1 = p2; c.Count = 1; }
            else if (d2 > dmin + 0.02f || (p1 - p2).sqrMagnitude < 1e-10f) { c.P1 = p1; c.Count = 1; }
            else { c.P1 = p1; c.P2 = p2; c.Count = 2; }
            return c;
        }

        /// <summary>Keeps the part of segment w1-w2 where Dot(t, x) >= offset.</summary>
        static bool Clip(ref Vector2 w1, ref Vector2 w2, Vector2 t, float offset)
        {
            float d1 = Vector2.Dot(t, w1) - offset, d2 = Vector2.Dot(t, w2) - offset;
            if (d1 < 0f && d2 < 0f) return false;
            if (d1 < 0f) w1 = w1 + (w2 - w1) * (d1 / (d1 - d2));
            else if (d2 < 0f) w2 = w2 + (w1 - w2) * (d2 / (d2 - d1));
            return true;
        }

        /// <summary>Ray from o along unit dir up to maxDistance; a ray starting inside hits at distance 0.</summary>
        public static bool Ray(Shape s, Vector2 o, Vector2 dir, float maxDistance, out float t, out Vector2 normal)
        {
            t = 0f; normal = -dir;
            if (Contains(s, o)) return true;
            if (s.IsCircle)
            {
                Vector2 m = o - s.C;
                float b = Vector2.Dot(m, dir), c = m.sqrMagnitude - s.R * s.R, disc = b * b - c;
                if (b > 0f || disc < 0f) return false;
                t = -b - Mathf.Sqrt(disc);
                normal = s.R > 0f ? (o + dir * t - s.C) / s.R : -dir;
                return t <= maxDistance;
            }
            if (s.P.Length < 3) return false;
            float enter = 0f, exit = maxDistance;
            for (int i = 0; i < s.P.Length; i++)
            {
                float den = Vector2.Dot(s.N[i], dir), num = Vector2.Dot(s.N[i], s.P[i] - o);
                if (Math.Abs(den) < 1e-9f) { if (num < 0f) return false; continue; }
                float x = num / den;
                if (den < 0f) { if (x > enter) { enter = x; normal = s.N[i]; } }
                else exit = Math.Min(exit, x);
                if (enter > exit) return false;
            }
            t = enter;
            return true;
        }
    }
}
