// Stand-in for the Unity engine's 2D physics components (UnityEngine.Collider2D, its shapes, Collider, Rigidbody2D, Collision2D, joints, AreaEffector2D): settings and state that Physics2D.cs simulates.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds the settings and per-body state of Unity's 2D colliders, bodies, contacts and joints
    /// for the physics simulation to read and write. Colliders turn their shapes into world-space
    /// circles and polygons through WorldShapes. Rigidbody2D gathers pushed forces and torque in
    /// its Force and Torque properties.
    /// </summary>
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    /// <summary>3D collider: holds its settings only (there is no 3D physics).</summary>
    public class Collider : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    public class Collider2D : Behaviour
    {
        static int s_nextSerial;
        [NonSerialized] private int m_serial;

        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody { get { return gameObject == null ? null : gameObject.GetComponentInParent<Rigidbody2D>(); } }

        public Bounds bounds
        {
            get
            {
                List<Shape> shapes = WorldShapes();
                Vector3 p = transform.position;
                if (shapes.Count == 0) return new Bounds(p, Vector3.zero);
                Vector2 mn = shapes[0].Min, mx = shapes[0].Max;
                foreach (Shape s in shapes) { mn = Geometry.Min(mn, s.Min); mx = Geometry.Max(mx, s.Max); }
                return new Bounds(new Vector3((mn.x + mx.x) * 0.5f, (mn.y + mx.y) * 0.5f, p.z), new Vector3(mx.x - mn.x, mx.y - mn.y, 0f));
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            foreach (Shape s in WorldShapes()) if (Geometry.Contains(s, point)) return true;
            return false;
        }

        /// <summary>A number unique to this collider (clones get their own), used to key contact pairs.</summary>
        internal int Serial { get { if (m_serial == 0) m_serial = ++s_nextSerial; return m_serial; } }
        internal List<Shape> WorldShapes() { List<Shape> list = new List<Shape>(); AddWorldShapes(list); return list; }
        internal virtual void AddWorldShapes(List<Shape> list) { }
        internal void AddPolygon(List<Shape> list, IList<Vector2> local)
        {
            if (local == null || local.Count == 0) return;
            Vector2[] world = new Vector2[local.Count];
            for (int i = 0; i < world.Length; i++) world[i] = transform.TransformPoint(local[i] + offset);
            list.Add(Shape.Polygon(world));
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override void AddWorldShapes(List<Shape> list)
        {
            Vector3 s = transform.lossyScale;
            list.Add(Shape.Circle(transform.TransformPoint(offset), radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y))));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override void AddWorldShapes(List<Shape> list)
        {
            float x = size.x * 0.5f, y = size.y * 0.5f;
            AddPolygon(list, new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) });
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        private List<Vector2[]> m_paths = new List<Vector2[]>
        {
            new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) }
        };

        public int pathCount
        {
            get { return m_paths.Count; }
            set
            {
                while (m_paths.Count < value) m_paths.Add(new Vector2[0]);
                if (value >= 0 && m_paths.Count > value) m_paths.RemoveRange(value, m_paths.Count - value);
            }
        }
        public Vector2[] GetPath(int index) { return (Vector2[])m_paths[index].Clone(); }
        public void SetPath(int index, Vector2[] points)
        {
            while (m_paths.Count <= index) m_paths.Add(new Vector2[0]);
            m_paths[index] = points == null ? new Vector2[0] : (Vector2[])points.Clone();
        }
        public Vector2[] points
        {
            get { return m_paths.Count > 0 ? GetPath(0) : new Vector2[0]; }
            set { m_paths.Clear(); SetPath(0, value); }
        }
        /// <summary>Each path counts as its convex hull.</summary>
        internal override void AddWorldShapes(List<Shape> list) { foreach (Vector2[] path in m_paths) AddPolygon(list, path); }
    }

    public class Rigidbody2D : Component
    {
        [NonSerialized] private Vector2 m_velocity;
        [NonSerialized] private float m_angularVelocity;

        public Vector2 velocity { get { return m_velocity; } set { m_velocity = value; } }
        /// <summary>Degrees per second around z.</summary>
        public float angularVelocity { get { return m_angularVelocity; } set { m_angularVelocity = value; } }
        public bool isKinematic { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool freezeRotation { get; set; }

        [field: NonSerialized] internal Vector2 Force { get; set; }
        [field: NonSerialized] internal float Torque { get; set; }
        [field: NonSerialized] internal Vector2? MoveTarget { get; set; }
        /// <summary>The velocity the body moved with in the current step, before any stop (for relativeVelocity).</summary>
        [field: NonSerialized] internal Vector2 StepVelocity { get; set; }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }
        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set { transform.rotation = Quaternion.Euler(0f, 0f, value - rotation) * transform.rotation; }
        }

        /// <summary>Moves the body to the position during the next physics step.</summary>
        public void MovePosition(Vector2 position) { MoveTarget = position; }
        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (isKinematic) return;
            if (mode == ForceMode2D.Impulse) m_velocity += force / Mathf.Max(mass, 0.0001f);
            else Force += force;
        }
        public void AddForceAtPosition(Vector2 force, Vector2 position)
        {
            if (isKinematic) return;
            Force += force;
            Vector2 arm = position - this.position;
            Torque += arm.x * force.y - arm.y * force.x;
        }
        public void AddTorque(float torque) { if (!isKinematic) Torque += torque; }
        /// <summary>
        /// Always false in this stub, unlike Unity, where a body at rest can fall asleep and this
        /// then returns true.
        /// </summary>
        public bool IsSleeping() { return false; }
        /// <summary>
        /// Does nothing in this stub, whereas Unity's WakeUp takes a sleeping body out of sleep;
        /// here no body ever sleeps.
        /// </summary>
        public void WakeUp() { }
    }

    public struct ContactPoint2D
    {
        internal ContactPoint2D(Vector2 point, Vector2 normal, Collider2D collider, Collider2D otherCollider)
        {
            this.point = point; this.normal = normal; this.collider = collider; this.otherCollider = otherCollider;
        }
        public Vector2 point { get; }
        /// <summary>Points from the other collider toward the receiver.</summary>
        public Vector2 normal { get; }
        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
    }

    /// <summary>What a receiver of OnCollisionEnter2D/Exit2D learns about the other side.</summary>
    public class Collision2D
    {
        public Rigidbody2D rigidbody { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider != null ? collider.gameObject : null; } }
        public Transform transform { get { GameObject go = gameObject; return go != null ? go.transform : null; } }
        public ContactPoint2D[] contacts { get; internal set; } = new ContactPoint2D[0];
        public Vector2 relativeVelocity { get; internal set; }
    }

    /// <summary>A joint keeps its anchor and its connected body's anchor together (Physics2D's fixed step holds them).</summary>
    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
        public bool enableCollision { get; set; }
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor { get; set; }
        public Vector2 connectedAnchor { get; set; }
    }

    public class HingeJoint2D : AnchoredJoint2D
    {
        public bool useLimits { get; set; }
        public JointAngleLimits2D limits { get; set; }
        public bool useMotor { get; set; }
    }

    public struct JointAngleLimits2D
    {
        public float min { get; set; }
        public float max { get; set; }
    }

    /// <summary>Holds its values; the game applies the wind itself.</summary>
    public class AreaEffector2D : Behaviour
    {
        public float forceMagnitude { get; set; }
        public float forceAngle { get; set; }
        public float forceVariation { get; set; }
    }
}
