/*
 * Transform helpers: a randomly bowed DOTween spline move, single-axis position setters, centered
 * child alignment and hierarchy depth counting. MoveBySpline builds its two-point path with
 * GetPathToPosition and keeps the object's current z. The alignment helpers share GetChildsList,
 * which gives sibling order and can skip inactive children. The setters exist because position and
 * localPosition return copies, so one component cannot be assigned in place. Each setter rebuilds
 * the vector from the current values plus the new one.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public static class TransformExtensions
{
    /// <summary>
    /// The end point's z is replaced with the current z, so the move stays in its current depth
    /// plane. The path is a Catmull-Rom curve from the current position through one midpoint to the
    /// end, open and with no axis locked.
    /// </summary>
    public static Tween MoveBySpline(this Transform tr, Vector3 endPathPoint, float time)
    {
        endPathPoint = new Vector3(endPathPoint.x, endPathPoint.y, tr.position.z);
        return tr.DOPath(tr.GetPathToPosition(endPathPoint), time, PathType.CatmullRom, PathMode.Full3D, 10).SetOptions(false, AxisConstraint.None, AxisConstraint.None);
    }

    /// <summary>
    /// Returns a midpoint control point and the target. The midpoint's y is pushed up or down by a
    /// random 0.5 to 1 times half the y difference. Example: from (0,0) to (4,2), half offset (2,1)
    /// gives a midpoint y in 1.5 to 2 or 0 to 0.5. With equal y values the path is straight.
    /// </summary>
    public static Vector3[] GetPathToPosition(this Transform tr, Vector3 position)
    {
        // A random draw of exactly 0 falls to -1, so the two directions are not weighted precisely
        // equally.
        int flip = Random.Range(-1f, 1f) > 0f ? 1 : -1;
        Vector2 difOffset = (position - tr.position) / 2f;
        return new Vector3[2]
            {
                new Vector3(tr.position.x + difOffset.x, tr.position.y + difOffset.y + Random.Range(0.5f, 1f) * difOffset.y * flip, position.z),
                position
            };
    }

    public static Transform InstantiateAsChild(this Transform tr, GameObject prefab)
    {
        // Parenting uses the default that keeps world position, so local scale and position are
        // reset afterwards. The child ends at the parent's origin with unit local scale, while its
        // rotation is left as instantiated.
        GameObject newGO = Object.Instantiate(prefab);
        newGO.transform.SetParent(tr);
        newGO.transform.localScale = Vector3.one;
        newGO.transform.localPosition = Vector3.zero;
        return newGO.transform;
    }

    public static void SetX(this Transform transform, float x)
    {
        transform.position = new Vector3(x, transform.position.y, transform.position.z);
    }

    public static void SetY(this Transform transform, float y)
    {
        transform.position = new Vector3(transform.position.x, y, transform.position.z);
    }

    public static void SetZ(this Transform transform, float z)
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, z);
    }

    public static void SetXY(this Transform transform, float x, float y)
    {
        transform.position = new Vector3(x, y, transform.position.z);
    }

    public static void SetXY(this Transform transform, Vector2 position)
    {
        transform.SetXY(position.x, position.y);
    }

    public static void SetLocalX(this Transform transform, float x)
    {
        transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
    }

    public static void SetLocalY(this Transform transform, float y)
    {
        transform.localPosition = new Vector3(transform.localPosition.x, y, transform.localPosition.z);
    }

    public static void SetLocalZ(this Transform transform, float z)
    {
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, z);
    }

    public static void SetLocalXY(this Transform transform, float x, float y)
    {
        transform.localPosition = new Vector3(x, y, transform.localPosition.z);
    }

    public static void SetLocalXY(this Transform transform, Vector2 localPosition)
    {
        transform.SetLocalXY(localPosition.x, localPosition.y);
    }

    [System.Obsolete]
    public static void SetTopZ(this Transform transform)
    {
        transform.SetTopZ(Camera.main);
    }

    [System.Obsolete]
    public static void SetTopZ(this Transform transform, Camera camera)
    {
        // Puts the object one unit further along z than the camera. The overload above passes
        // Camera.main, which is null when no camera is tagged main.
        transform.SetZ(camera.transform.position.z + 1f);
    }

    /// <summary>
    /// Spaces children evenly around local x 0 in sibling order. Example: 3 children with offset 2
    /// land at -2, 0, 2, and 4 with offset 1 at -1.5, -0.5, 0.5, 1.5. With no children, nothing
    /// changes.
    /// </summary>
    public static void AlignChildsByX(this Transform transform, float offset, bool onlyActive = true)
    {
        var childsList = transform.GetChildsList(onlyActive);
        float defaultX = -(childsList.Count - 1) * offset / 2f;
        foreach (Transform child in childsList)
        {
            child.SetLocalX(defaultX);
            defaultX += offset;
        }
    }

    /// <summary>
    /// Same centered spacing as the x version, applied to local y.
    /// </summary>
    public static void AlignChildsByY(this Transform transform, float offset, bool onlyActive = true)
    {
        var childsList = transform.GetChildsList(onlyActive);
        float defaultY = -(childsList.Count - 1) * offset / 2f;
        foreach (Transform child in childsList)
        {
            child.SetLocalY(defaultY);
            defaultY += offset;
        }
    }

    private static List<Transform> GetChildsList(this Transform transform, bool onlyActive)
    {
        var childsList = new List<Transform>();
        foreach (Transform child in transform)
        {
            // Uses activeSelf, the child's own flag, so a child switched off by itself is skipped
            // when onlyActive is set.
            if (!onlyActive || child.gameObject.activeSelf)
            {
                childsList.Add(child);
            }
        }
        return childsList;
    }

    /// <summary>
    /// Counts the transform and each ancestor: a root returns 1 and its direct child returns 2.
    /// Unity's null comparison also makes a destroyed transform count as 0.
    /// </summary>
    public static int GetDepthLevel(this Transform transform)
    {
        if (transform == null)
            return 0;
        else
            return 1 + transform.parent.GetDepthLevel();
    }
}
