// Stand-in for the SpriteSlicer2D Asset Store plugin: SliceAllSprites cuts each sprite object that a line
// crosses into two pieces, one on either side of the line, and reports them. Outlines are taken as convex,
// as the engine stand-in's colliders are.
using System.Collections.Generic;
using UnityEngine;

/// <summary>What one cut made: the object that was cut and its two pieces.</summary>
public class SpriteSlicer2DSliceInfo
{
    public GameObject SlicedObject { get; set; }
    public List<GameObject> ChildObjects { get; } = new List<GameObject>();
}

public static class SpriteSlicer2D
{
    /// <summary>
    /// Cuts every active object with a SpriteRenderer and a PolygonCollider2D or BoxCollider2D, on a layer in
    /// the mask, whose outline the segment crosses from outside to outside. Each piece is a new object with the
    /// same sprite, layer and parent, a PolygonCollider2D of its part of the outline and a Rigidbody2D moving as
    /// the original did.
    /// </summary>
    public static void SliceAllSprites(Vector2 worldStartPoint, Vector2 worldEndPoint, bool destroySlicedObjects, ref List<SpriteSlicer2DSliceInfo> slicedObjectInfo, int layerMask)
    {
        if (slicedObjectInfo == null)
        {
            slicedObjectInfo = new List<SpriteSlicer2DSliceInfo>();
        }
        List<SpriteRenderer> targets = new List<SpriteRenderer>();
        foreach (SpriteRenderer sprite in Object.FindObjectsOfType<SpriteRenderer>())
        {
            if ((layerMask & (1 << sprite.gameObject.layer)) != 0 && Outline(sprite.gameObject) != null)
            {
                targets.Add(sprite);
            }
        }
        foreach (SpriteRenderer sprite in targets)
        {
            Transform t = sprite.transform;
            Vector2[] outline = Outline(sprite.gameObject);
            Vector2 start = t.InverseTransformPoint(worldStartPoint);
            Vector2 end = t.InverseTransformPoint(worldEndPoint);
            if (!CrossesCompletely(outline, start, end))
            {
                continue;
            }
            SpriteSlicer2DSliceInfo info = new SpriteSlicer2DSliceInfo { SlicedObject = sprite.gameObject };
            info.ChildObjects.Add(MakePiece(sprite, Clip(outline, start, end, 1f)));
            info.ChildObjects.Add(MakePiece(sprite, Clip(outline, start, end, -1f)));
            slicedObjectInfo.Add(info);
            if (destroySlicedObjects)
            {
                Object.Destroy(sprite.gameObject);
            }
        }
    }

    /// <summary>The object's collider outline in its local space, or null when it has no usable collider.</summary>
    static Vector2[] Outline(GameObject go)
    {
        PolygonCollider2D polygon = go.GetComponent<PolygonCollider2D>();
        if (polygon != null && polygon.enabled && polygon.pathCount > 0 && polygon.GetPath(0).Length >= 3)
        {
            Vector2[] path = polygon.GetPath(0);
            for (int i = 0; i < path.Length; i++)
            {
                path[i] += polygon.offset;
            }
            return path;
        }
        BoxCollider2D box = go.GetComponent<BoxCollider2D>();
        if (box != null && box.enabled)
        {
            Vector2 h = box.size * 0.5f, o = box.offset;
            return new[] { o + new Vector2(-h.x, -h.y), o + new Vector2(h.x, -h.y), o + new Vector2(h.x, h.y), o + new Vector2(-h.x, h.y) };
        }
        return null;
    }

    static float Side(Vector2 start, Vector2 end, Vector2 p)
    {
        Vector2 a = end - start, b = p - start;
        return a.x * b.y - a.y * b.x;
    }

    static bool Inside(Vector2[] outline, Vector2 p)
    {
        bool inside = false;
        for (int i = 0, j = outline.Length - 1; i < outline.Length; j = i++)
        {
            if ((outline[i].y > p.y) != (outline[j].y > p.y) &&
                p.x < (outline[j].x - outline[i].x) * (p.y - outline[i].y) / (outline[j].y - outline[i].y) + outline[i].x)
            {
                inside = !inside;
            }
        }
        return inside;
    }

    /// <summary>Both ends lie outside the outline and the segment passes through it.</summary>
    static bool CrossesCompletely(Vector2[] outline, Vector2 start, Vector2 end)
    {
        if ((end - start).sqrMagnitude < 1e-8f || Inside(outline, start) || Inside(outline, end))
        {
            return false;
        }
        int crossings = 0;
        for (int i = 0, j = outline.Length - 1; i < outline.Length; j = i++)
        {
            float sa = Side(start, end, outline[j]), sb = Side(start, end, outline[i]);
            float ta = Side(outline[j], outline[i], start), tb = Side(outline[j], outline[i], end);
            if (sa * sb < 0f && ta * tb < 0f)
            {
                crossings++;
            }
        }
        return crossings >= 2;
    }

    /// <summary>The part of the outline on one side of the line through start and end (side +1 left, -1 right).</summary>
    static List<Vector2> Clip(Vector2[] outline, Vector2 start, Vector2 end, float side)
    {
        List<Vector2> piece = new List<Vector2>();
        for (int i = 0; i < outline.Length; i++)
        {
            Vector2 a = outline[i], b = outline[(i + 1) % outline.Length];
            float da = side * Side(start, end, a), db = side * Side(start, end, b);
            if (da >= 0f)
            {
                piece.Add(a);
            }
            if ((da > 0f && db < 0f) || (da < 0f && db > 0f))
            {
                piece.Add(a + (b - a) * (da / (da - db)));
            }
        }
        return piece;
    }

    static GameObject MakePiece(SpriteRenderer original, List<Vector2> localOutline)
    {
        Transform t = original.transform;
        Vector2 centre = Vector2.zero;
        foreach (Vector2 p in localOutline)
        {
            centre += p;
        }
        centre /= localOutline.Count;
        Vector2[] points = new Vector2[localOutline.Count];
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = localOutline[i] - centre;
        }

        GameObject piece = new GameObject(original.name + " piece");
        piece.transform.SetParent(t.parent, false);
        piece.transform.position = t.TransformPoint(centre);
        piece.transform.rotation = t.rotation;
        piece.transform.localScale = t.localScale;
        piece.layer = original.gameObject.layer;
        piece.tag = original.tag;

        SpriteRenderer renderer = piece.AddComponent<SpriteRenderer>();
        renderer.sprite = original.sprite;
        renderer.color = original.color;
        renderer.sortingLayerName = original.sortingLayerName;
        renderer.sortingOrder = original.sortingOrder;
        piece.AddComponent<PolygonCollider2D>().points = points;

        Rigidbody2D body = piece.AddComponent<Rigidbody2D>();
        Rigidbody2D originalBody = original.GetComponent<Rigidbody2D>();
        if (originalBody != null)
        {
            body.velocity = originalBody.velocity;
            body.angularVelocity = originalBody.angularVelocity;
            body.gravityScale = originalBody.gravityScale;
        }
        return piece;
    }
}
