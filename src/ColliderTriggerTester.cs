/*
 * Tests each physics step whether a 2D collider overlaps or touches colliders on a set of named
 * layers, and reports the result through Unity messages. FixedUpdate passes the collider, the
 * layer mask built from the names, an optional filter and SendTrigger to the static Test. Test
 * uses a circle overlap or an edge linecast, depending on the collider type. When nothing is hit,
 * the no-hit message is sent instead. A static flag shared by every instance can switch testing
 * off for all of them until some instance's Start clears it.
 */
using UnityEngine;
using System;

public class ColliderTriggerTester : MonoBehaviour {

    [SerializeField]
    private GameObject m_target = null;
    public GameObject targetObject { set { m_target = value; } get { return m_target; } }
    public bool broadcast = false;
    [SerializeField]
    private string m_message = "OnTriggerStay2D";

    [SerializeField]
    private string m_noHitMessage = string.Empty;

    [SerializeField]
    private string[] m_layers = { "Ground", "Blocks" };
    /// <summary>
    /// Assigning layers rebuilds the mask at once; values of m_layers set any other way only take
    /// effect when Start runs.
    /// </summary>
    public string[] layers { set { m_layers = value; SetLayerMask(); } }
    public Predicate<Collider2D> filter;


    [SerializeField]
    private Collider2D m_collider;
    public Collider2D targetCollider { set { m_collider = value; } get { return m_collider; } }

    private int m_layerMask;

    /// <summary>
    /// Static, so one DoneCounting call makes Test return false for every tester, and Start on any
    /// instance clears it again for all.
    /// </summary>
    private static bool _IsDone = false;

    void Start() {
        _IsDone = false;
        SetLayerMask();
    }

    void SetLayerMask() {
        m_layerMask = 0;
        foreach (string layer in m_layers) {
            // Each layer name sets one bit; an unknown name gives NameToLayer -1, and -1 & 31 is
            // 31, so it sets bit 31.
            m_layerMask = m_layerMask | (1 << (LayerMask.NameToLayer(layer) & 31));
        }
    }

    public static bool Test(Collider2D col, int layerMask, Predicate<Collider2D> filter, Action<Collider2D, Vector2> trigger, bool testAll) {

        if (_IsDone) return false;

        bool isHit = false;
        // check for a hit
        if (col is CircleCollider2D) {
            // now check for a hit
            CircleCollider2D collider = col as CircleCollider2D;
            // The circle centre is the transform position plus the offset, and the radius is used
            // as stored, so the transform's rotation and scale do not enter the test.
            Vector2 ownerPos = new Vector2(col.transform.position.x, col.transform.position.y);
            Vector2 myLocation = ownerPos + collider.offset;
            Collider2D[] hits = Physics2D.OverlapCircleAll(myLocation, collider.radius, layerMask);
            if (null != hits) {
                if (hits != null && hits.Length > 0) {
                    foreach (Collider2D hit in hits) {
                        // don't process the collider that owns us
                        if (hit == col) continue;

                        if (filter != null && !filter(hit)) continue;

                        // draw line to other
                        Debug.DrawLine(hit.transform.position, col.transform.position, Color.magenta);

                        // apply the trigger
                        trigger(hit, col.transform.position);
                        isHit = true;

                        // if we're not testing all of the collisions then we're done
                        if (!testAll) return true;
                    }
                }
            }
        } else if (col is BoxCollider2D) {
            // now check for a hit
            BoxCollider2D collider = col as BoxCollider2D;
            // Corners of the box in local space, counter-clockwise from bottom-left: offset (0,0)
            // and size (2,1) give a(-1,-0.5), b(1,-0.5), c(1,0.5), d(-1,0.5).
            Vector2 a = collider.offset - collider.size / 2;
            Vector2 b = new Vector2(a.x + collider.size.x, a.y);
            Vector2 c = collider.offset + collider.size / 2;
            Vector2 d = new Vector2(a.x, a.y + collider.size.y);
            Vector2[] vertices = { a, b, c, d };
            Vector2 point;

            // test the path and apply the trigger
            Collider2D hitOther = TestPath(col, layerMask, vertices, out point);
            // TestPath returns at most one collider, so a box reports at most one hit even when
            // testAll is true.
            if (null != hitOther) {
                if (null == filter || filter(hitOther)) {
                    trigger(hitOther, point);
                    isHit = true;

                    // if we're not testing all of the collisions then we're done
                    if (!testAll) return true;
                }
            }

        } else if (col is PolygonCollider2D) {
            // now check for a hit
            PolygonCollider2D collider = col as PolygonCollider2D;

            // we need to do a test for each path since each path is a segment of the polygon collider
            for (int idx = 0; idx < collider.pathCount; ++idx) {
                // Each path of the polygon is a closed outline in local space; with testAll false,
                // the first path that hits ends the test.
                Vector2[] vertices = collider.GetPath(idx);
                Vector2 point;
                Collider2D hitOther = TestPath(col, layerMask, vertices, out point);
                if (null != hitOther) {
                    if (null == filter || filter(hitOther)) {
                        trigger(hitOther, point);
                        isHit = true;

                        // if we're not testing all of the collisions then we're done
                        if (!testAll) return true;
                    }
                }
            }
        }
        return isHit;
    }

    void FixedUpdate() {
        // testAll is false, so at most one trigger message is sent per physics step.
        if (Test(m_collider, m_layerMask, filter, SendTrigger, false) == false) {
            SendNoHitTrigger();
        }
    }

    /// <summary>
    /// Walks the closed outline edge by edge, starting with the edge from the last vertex back to
    /// the first, with each vertex moved to world space. It returns the first other collider a
    /// linecast meets, with its hit point, or null with intersection at zero; vertices must hold at
    /// least one point.
    /// </summary>
    static Collider2D TestPath(Collider2D collider, int layerMask, Vector2[] vertices, out Vector2 intersection) {
        intersection = Vector2.zero;
        Collider2D hitOther = null;
        Transform colliderTransform = collider.transform;
        Vector2 a = colliderTransform.TransformPoint(new Vector3(vertices[vertices.Length - 1].x, vertices[vertices.Length - 1].y));
        for (int idx = 0; idx < vertices.Length; ++idx) {
            Vector2 b = colliderTransform.TransformPoint(new Vector3(vertices[idx].x, vertices[idx].y));
            // Array.Find returns a default RaycastHit2D, whose collider is null, when there are no
            // hits or every hit is the tester's own collider.
            RaycastHit2D hit = Array.Find(Physics2D.LinecastAll(a, b, layerMask), h => h.collider != collider);
            if (null != hit.collider && hit.collider != collider) {
                hitOther = hit.collider;
                intersection = hit.point;
                break;
            }
            a = b;
        }
        return hitOther;
    }

    private void SendNoHitTrigger() {
        if (m_noHitMessage == string.Empty) return;
        if (null == m_target) {
            if (broadcast)
                BroadcastMessage(m_noHitMessage, SendMessageOptions.DontRequireReceiver);
            else
                SendMessage(m_noHitMessage, SendMessageOptions.DontRequireReceiver);

        } else {
            if (broadcast)
                m_target.BroadcastMessage(m_noHitMessage, SendMessageOptions.DontRequireReceiver);
            else
                m_target.SendMessage(m_noHitMessage, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Sends m_message with the other collider as argument, to the target or else this object, and
    /// to children too when broadcast is set.
    /// </summary>
    private void SendTrigger(Collider2D coll, Vector2 location) {
        if (null == m_target) {
            if (broadcast)
                BroadcastMessage(m_message, coll, SendMessageOptions.DontRequireReceiver);
            else
                SendMessage(m_message, coll, SendMessageOptions.DontRequireReceiver);

        } else {
            if (broadcast)
                m_target.BroadcastMessage(m_message, coll, SendMessageOptions.DontRequireReceiver);
            else
                m_target.SendMessage(m_message, coll, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void DoneCounting() {
        _IsDone = true;
    }

}
