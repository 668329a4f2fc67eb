/*
 * Lets the player draw a route with the left mouse button over the ground, turns it into waypoints
 * in Path for Player.Object, and renders it with a LineRenderer carried by a camera-target object.
 * While the button is held, GetPath queues ground samples in tPath. Every 1.75 units of cursor
 * travel it restarts GetFinalPath, which commits the newest sample to Path and rebuilds the route
 * by sending each obstructed segment through the Seeker, waiting for PathComplete or PathError.
 * Pressing nearly freezes time for a few frames through LateUpdate's frame counters; releasing
 * runs a final pass, restores normal speed and sends the player off. Chapter 6 keeps sampled
 * heights, while other chapters flatten waypoints to y = 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AstarClasses;
using AstarProcess;

public class LineDrawer : MonoBehaviour
{
    /// <summary>
    /// Marker object created in Awake. It carries the LineRenderer, and the camera follows it while
    /// drawing, 1.1 units above the cursor point.
    /// </summary>
    [HideInInspector]
    public Transform CamTarget;
    /// <summary>
    /// Seeded with the player's position on each press, then replaced by the routed and thinned
    /// result of each GetFinalPath run; Path[0] becomes the player's destination on release.
    /// </summary>
    [HideInInspector]
    public List<Vector3> Path = new List<Vector3>();
    /// <summary>
    /// True from a press until the first frame without the button; sampling in GetPath happens only
    /// while it is set.
    /// </summary>
    public bool isDrawing;

    /// <summary>
    /// Handshake with the Seeker callbacks: GetFinalPath sets SearchingPath and yields until
    /// PathComplete or PathError clears it, and SearchFailed decides whether CalculatedPath is
    /// appended.
    /// </summary>
    bool SearchingPath;
    bool SearchFailed;

    /// <summary>
    /// Compared with a squared distance, so a sample is committed only when it lies at least about
    /// 1.73 units (the square root of 3) from the last waypoint.
    /// </summary>
    float lockThreshold = 3.0f;

    /// <summary>
    /// Frame countdowns run by LateUpdate: the slow one starts at 4 on a press, the fast one at 2
    /// on a release.
    /// </summary>
    int HoldTimerFast;
    int HoldTimerSlow;

    /// <summary>
    /// Scaled seconds that must accumulate before Update first calls GetPath.
    /// </summary>
    float delay;
    /// <summary>
    /// Cursor travel since the last raw sample (taken every 0.3 units) and since the last snapped
    /// sample (every 1.75 units).
    /// </summary>
    float distanceSinceSample;
    float distanceSinceSnap;

    /// <summary>
    /// Last ground hit under the cursor. Each frame's travel is measured from it, and the release
    /// pass snaps it as the route's end; Awake moves it just above the start point.
    /// </summary>
    Vector3 lastPos = Vector3.one * float.MaxValue;

    Camera thisCamera;
    Seeker PathSeeker;

    LineRenderer lineRenderer;
    /// <summary>
    /// Points of the most recent finished search, set by PathComplete.
    /// </summary>
    IEnumerable<Vector3> CalculatedPath;

    /// <summary>
    /// Samples not yet committed; GetFinalPath commits only the newest one and clears the list when
    /// it does.
    /// </summary>
    List<Vector3> tPath = new List<Vector3>();
    List<Vector3> vPath = new List<Vector3>();

    // Use this for initialization
    void Awake()
    {
        thisCamera = Camera.main;

        // The prefab's own renderer starts hidden and is enabled again on each press in GetPath.
        CamTarget = UnityEngine.Object.Instantiate(ResourceManager.GetPrefab("TargetPrefab")).transform;
        CamTarget.GetComponent<Renderer>().enabled = false;

        lineRenderer = CamTarget.gameObject.AddComponent<LineRenderer>();
        lineRenderer.material = ResourceManager.GetMaterial("LineDrawSolidMat");
        lineRenderer.startWidth = 0.5f;
        lineRenderer.endWidth = 0.7f;

        // Requires an object tagged StartPoint in the scene, since the next line dereferences the
        // result.
        GameObject start = GameObject.FindGameObjectWithTag("StartPoint");

        lastPos = start.transform.position + Vector3.up;
        CamTarget.position = start.transform.position + Vector3.up;
        CamTarget.rotation = start.transform.rotation;

        Camera.main.GetComponent<CameraController>().SetTarget(CamTarget);

        PathSeeker = gameObject.AddComponent<Seeker>();
        PathSeeker.removeFirst = true;
    }

    /// <summary>
    /// Runs after Update each frame. Traced from a press: GetPath sets HoldTimerSlow to 4, and the
    /// same frame's LateUpdate lowers it to 3. The next frame reaches 2 and sets timeScale to
    /// 0.001, and two frames later it reaches 0 and points the camera at CamTarget. A release sets
    /// HoldTimerFast to 2 and HoldTimerSlow to 0, so a not-yet-applied slowdown is cancelled, and
    /// timeScale returns to 1 on the following frame.
    /// </summary>
    void LateUpdate()
    {
        if (Player.Object == null)
            return;
        if (Player.Object.HasDied)
            return;

        if (!CritterEscape.GameplayActive)
            return;

        if (Input.touchCount >= 2)
        {
            return;
        }

        if (HoldTimerSlow > 0)
        {
            HoldTimerSlow--;

            if (HoldTimerSlow == 2)
                Time.timeScale = 0.001f;

            if (HoldTimerSlow == 0)
                CritterEscape.CameraController.SetTarget(CamTarget);
        }

        if (HoldTimerFast > 0)
        {
            HoldTimerFast--;

            if (HoldTimerFast == 0)
                Time.timeScale = 1.0f;
        }
    }

    void Update()
    {
        if (Player.Object == null)
            return;
        if (Player.Object.HasDied)
            return;

        if (!CritterEscape.GameplayActive)
            return;

        if (Input.touchCount >= 2)
        {
            return;
        }

        if (Input.touchCount < 2)
        {
            // Time.deltaTime is scaled, so the 0.2-second wait runs in game time.
            if (delay < 0.2f)
            {
                delay += Time.deltaTime;
                return;
            }
            GetPath();
        }
        else
        {
            delay = 0f;
            PathReleased();
        }
    }

    /// <summary>
    /// Handles one frame of button input in three phases: a press resets state, a hold samples the
    /// ground under the cursor, and the first frame without the button finalises the drawing.
    /// </summary>
    void GetPath()
    {
        if (Input.GetMouseButtonDown(0) && CritterEscape.GameplayActive)
        {
            tPath.Clear();
            vPath.Clear();
            Path.Clear();
            Path.Add(Player.Object.CachedTransform.position);

            if (Player.Object != null)
            {
                Player.Object.OnLastNode = false;
                // Targeting its own position halts the player while the new route is drawn.
                Player.Object.SetDestination(Player.Object.CachedTransform.position);
            }

            // Starts the slowdown countdown and drops any speed-up still pending from the previous
            // release.
            HoldTimerSlow = 4;
            HoldTimerFast = 0;

            isDrawing = true;
            distanceSinceSample = 0.0f;

            distanceSinceSnap = 0.0f;
            CamTarget.GetComponent<Renderer>().enabled = true;
            AstarPath.LastValidNode = null;
        }

        if (Input.GetMouseButton(0) && isDrawing)
        {
            Ray ray = thisCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit = default(RaycastHit);
            // Only colliders on layer 8 whose object is named Pathfinding count as drawable
            // ground, within 150 units of the camera.
            int layerMask = 1 << 8;

            if (Physics.Raycast(ray, out hit, 150f, layerMask) && hit.collider.gameObject.name == "Pathfinding")
            {
                Vector3 v = hit.point;
                v.y += 0.1f;
                if (Path == null)
                    Path = new List<Vector3>();

                // Travel is summed frame by frame, so the counters follow the cursor's path length
                // rather than its straight distance from the last sample.
                float dist = Vector3.Distance(lastPos, v);
                distanceSinceSample += dist;
                distanceSinceSnap += dist;

                // At 0.5 units per frame, the first three frames queue raw points. On the fourth
                // frame the snap counter reaches 2.0, so a snapped point is queued instead and
                // GetFinalPath restarts. StopAllCoroutines discards any earlier run still waiting
                // on a search.
                if (distanceSinceSnap >= 1.75f)
                {
                    distanceSinceSnap = 0f;

                    Vector3 point = GetPointOnPath(v);
                    if(Player.CurrentChapter != 6)
                        point.y = 1;
                    tPath.Add(point);

                    StopAllCoroutines();
                    StartCoroutine("GetFinalPath", false);
                }
                else if (distanceSinceSample >= 0.3f)
                {
                    distanceSinceSample = 0f;
                    if (Player.CurrentChapter != 6)
                        tPath.Add(new Vector3(v.x, 1f, v.z));
                    else
                        tPath.Add(new Vector3(v.x, v.y, v.z));
                }
     
                lastPos = v;

                // The preview is redrawn only on frames whose ray hits drawable ground.
                UpdateDrawPath();
            }
        }
        else
        {
            distanceSinceSample = 0f;
            distanceSinceSnap = 0f;

            // Runs once per drawing: it queues a snap of the last cursor point and starts the
            // final rebuild.
            if (isDrawing)
            {
                Vector3 point = GetPointOnPath(lastPos);
                if (Player.CurrentChapter != 6)
                    point.y = 1;
                tPath.Add(point);

                StopAllCoroutines();
                StartCoroutine("GetFinalPath", true);

                isDrawing = false;

                HoldTimerFast = 2;
                HoldTimerSlow = 0;

                // StartCoroutine runs GetFinalPath up to its first yield. Path[0] here is
                // therefore the rebuilt route only if no segment is still waiting on a search;
                // otherwise it still holds the earlier waypoints.
                if (Player.Object != null)
                {
                    Player.Object.CurrentLinePathIndex = 0;
                    if (Path.Count > 0)
                        Player.Object.SetDestination(Path[0]);
                }

                CritterEscape.CameraController.SetTarget(Player.Object.CachedTransform);
            }
        }
    }

    /// <summary>
    /// Abandons an active drawing: clears Path and restores normal time speed without routing the
    /// player.
    /// </summary>
    void PathReleased()
    {
        if (isDrawing)
        {
            isDrawing = false;

            Path.Clear();

            Time.timeScale = 1.0f;
        }
    }

    /// <summary>
    /// Moves every waypoint after the first to its nearest graph node when any of four downward
    /// probes misses layer 8. The probes start 5 units above the waypoint, one unit to each side
    /// along x and z, and reach 10 units down.
    /// </summary>
    void RemoveInvalidWaypoints()
    {
        int mask = 1 << 8;
        for (int i = 1; i < Path.Count; i++)
        {
            if (!Physics.Raycast(Path[i] + Vector3.up * 5 + Vector3.right * 1, Vector3.down, 10, mask) ||
                !Physics.Raycast(Path[i] + Vector3.up * 5 - Vector3.right * 1, Vector3.down, 10, mask) ||
                !Physics.Raycast(Path[i] + Vector3.up * 5 + Vector3.back * 1, Vector3.down, 10, mask) ||
                !Physics.Raycast(Path[i] + Vector3.up * 5 - Vector3.back * 1, Vector3.down, 10, mask))
            {
                Int3 c = AstarPath.ToLocal(Path[i]);
                Node n = AstarPath.GetNode(c);
                Path[i] = AstarPath.GetNearest(n, true).vectorPos;
            }
        }
    }

    /// <summary>
    /// Uses the same four probes with the opposite test: the point is snapped to its nearest graph
    /// node when any probe hits layer 8, and returned unchanged when all four miss.
    /// </summary>
    Vector3 GetPointOnPath(Vector3 point)
    {
        int mask = 1 << 8;

        if (Physics.Raycast(point + Vector3.up * 5 + Vector3.right * 1, Vector3.down, 10f, mask) ||
            Physics.Raycast(point + Vector3.up * 5 - Vector3.right * 1, Vector3.down, 10f, mask) ||
            Physics.Raycast(point + Vector3.up * 5 + Vector3.back * 1, Vector3.down, 10f, mask) ||
            Physics.Raycast(point + Vector3.up * 5 - Vector3.back * 1, Vector3.down, 10f, mask))
        {
            Int3 c = AstarPath.ToLocal(point);
            Node n = AstarPath.GetNode(c);
            return AstarPath.GetNearest(n, true).vectorPos;
        }
        else
            return point;
    }

    /// <summary>
    /// Rebuilds Path around obstructions. When isFinal is set, it also thins the result for the
    /// player to follow.
    /// </summary>
    IEnumerator GetFinalPath(bool isFinal)
    {
        // If the last waypoint is (0,1,0), a newest sample at (1,1,1) is 2 squared units away and
        // stays queued, while (1,1,2) is 5 away and is committed.
        if (tPath.Count > 0 && (Path.Count == 0 || (tPath[tPath.Count - 1] - Path[Path.Count - 1]).sqrMagnitude >= lockThreshold))
        {
            Path.Add(tPath[tPath.Count - 1]);
            tPath.Clear();
        }

        // An unobstructed segment contributes only its end point. An obstructed one contributes
        // the Seeker's points, or nothing when PathError reports failure.
        List<Vector3> ePath = new List<Vector3>();
        if (Path.Count > 0)
        {
            for (int i = 0; i < Path.Count; i++)
            {
                SearchingPath = true;
                SearchFailed = false;

                // CheckLineOfSight returns true when the segment hits collision or static
                // geometry, so only blocked segments are searched.
                if (i == 0)
                {
                    if (CheckLineOfSight(Player.Object.CachedTransform.position, Path[0]))
                    {
                        PathSeeker.StartPath(Player.Object.CachedTransform.position, Path[0]);
                    }
                    else
                    {
                        SearchingPath = false;
                        SearchFailed = true;
                        ePath.Add(Path[0]);
                    }
                }
                else
                {
                    if (CheckLineOfSight(Path[i - 1], Path[i]))
                    {
                        PathSeeker.StartPath(Path[i - 1], Path[i]);
                    }
                    else
                    {
                        SearchingPath = false;
                        SearchFailed = true;
                        ePath.Add(Path[i]);
                    }
                }

                // Nothing here times out; the wait ends only through a callback or
                // StopAllCoroutines.
                while (SearchingPath)
                    yield return null;

                if(!SearchFailed)
                    ePath.AddRange(CalculatedPath);
            }

            Path.Clear();

            if (Player.CurrentChapter != 6)
            {
                foreach (Vector3 p in ePath)
                    Path.Add(new Vector3(p.x, 1f, p.z));
            }
            else
            {
                foreach (Vector3 p in ePath)
                    Path.Add(new Vector3(p.x, p.y, p.z));
            }

            // The loop bound is re-read after each removal and stops two short of the end. Points
            // within 4 units of their predecessor are removed, and a gap over 16 units cuts off
            // everything from that point on. With points at x = 0, 2, 6 and more after them, the
            // point at 2 (4 squared) goes, while 6 (36 squared from 0) stays.
            if (Path.Count > 3)
            {
                for (int i = 1; i < Path.Count - 2; i++)
                {
                    float dist = (Path[i - 1] - Path[i]).sqrMagnitude;
                    if (dist < 16f)
                        Path.RemoveAt(i--);

                    if(dist > 256f)
                    {
                        Path.RemoveRange(i, Path.Count - i);
                        break;
                    }
                }
            }

            // Re-appends the last routed point, so the route ends where routing ended even after
            // thinning.
            if(Player.CurrentChapter != 6)
                Path.Add(new Vector3(ePath[ePath.Count - 1].x, 1f, ePath[ePath.Count - 1].z));
            else
                Path.Add(new Vector3(ePath[ePath.Count - 1].x, ePath[ePath.Count - 1].y, ePath[ePath.Count - 1].z));
        }

        if (isFinal)
        {
            List<Vector3> cPath = new List<Vector3>();
            for (int i = 0; i < Path.Count; i++)
            {
                cPath.Add(Path[i]);
            }

            // Removes interior points within 5 units of the previous kept one; the bound stops
            // before the last index, so the end point survives. Path then refers to a new list.
            if (cPath.Count > 3)
            {
                for (int i = 1; i < cPath.Count - 1; i++)
                {
                    if ((cPath[i - 1] - cPath[i]).sqrMagnitude < 25f)
                        cPath.RemoveAt(i--);
                }
            }
            Path = cPath.ToList();
        }

        yield return null;
    }

    /// <summary>
    /// Resamples a polyline at fixed spacing and writes before-and-after coordinates and gaps to
    /// the log. Fewer than two points give an empty list and no log. With (0,0,0), (10,0,0) and
    /// spacing 3, it yields x = 0, 3, 6, 9 and then the end point 10.
    /// </summary>
    static List<Vector3> RebuildCurve(List<Vector3> points, float distanceSpacing)
    {
        string test = string.Empty;
        test += "Rebuilding curve of " + points.Count + " points with spacing of " + distanceSpacing + "\n\n  Original Path:\n\n";
        foreach (Vector3 v in points)
        {
            test += "[" + Mathf.Round(v.x).ToString() + "," + Mathf.Round(v.y).ToString() + "," + Mathf.Round(v.z).ToString() + "], ";
        }

        test += "\n\n       Distances:\n\n";

        for (int i = 1; i < points.Count; i++)
        {
            test += "[" + (Mathf.Round(Vector3.Distance(points[i], points[i - 1]) * 100f) * 0.01f).ToString() + "], ";
        }

        test += "\n\n  New Path:\n\n";

        List<Vector3> newPath = new List<Vector3>();

        if (points.Count > 1)
        {
            newPath.Add(points[0]);

            Vector3 previousPos = points[0];
            for (int i = 1; i < points.Count; i++)
            {
                // The step direction comes from the segment, but stepping continues from
                // previousPos, which may lie off this segment after earlier steps.
                Vector3 step = (points[i] - points[i - 1]).normalized;

                // A zero step from duplicate consecutive points would never shrink the distance,
                // so the step != zero check is what ends the loop in that case.
                while (Vector3.Distance(points[i], previousPos) > distanceSpacing && step != Vector3.zero)
                {
                    previousPos += step * distanceSpacing;
                    newPath.Add(previousPos);
                }
            }

            newPath.Add(points[points.Count - 1]);

            foreach (Vector3 v in newPath)
            {
                test += "[" + Mathf.Round(v.x).ToString() + "," + Mathf.Round(v.y).ToString() + "," + Mathf.Round(v.z).ToString() + "], ";
            }

            test += "\n\n       Distances:\n\n";

            for (int i = 1; i < newPath.Count; i++)
            {
                test += "[" + (Mathf.Round(Vector3.Distance(newPath[i], newPath[i - 1]) * 100f) * 0.01f).ToString() + "], ";
            }

            test += "\n\n\n";

            Debug.Log(test);
        }

        return newPath;
    }

    /// <summary>
    /// Builds the preview from every committed waypoint except the last, followed by the live
    /// cursor point.
    /// </summary>
    void UpdateDrawPath()
    {
        List<Vector3> path = new List<Vector3>();

        for (int i = 0; i < Path.Count - 1; i++)
        {
            path.Add(Path[i]);
        }

        // The last kept waypoint is dropped when it lies within 4 units of the cursor.
        if (path.Count > 1)
        {
            Vector3 distVec = path[path.Count - 1] - lastPos;
            if (distVec.sqrMagnitude < 16)
            {
                path.RemoveAt(path.Count - 1);
            }
        }

        // Points within 5 units of their predecessor are removed, including the last one.
        if (path.Count > 2)
        {
            for (int i = 1; i < path.Count; i++)
            {
                if ((path[i - 1] - path[i]).sqrMagnitude < 25)
                    path.RemoveAt(i--);
            }
        }

        path.Add(lastPos);

        // Path is smoothed through PostProcessSplines.CatmullRom with 3 before drawing.
        path = AstarProcess.PostProcessSplines.CatmullRom(path.ToArray(), 3).ToList();

        UpdatePath(path);

        if (path.Count > 0)
        {
            // Chapter 6 places the target 1.1 units above the cursor's own height; other chapters
            // place it at a fixed height of 1.1.
            if(Player.CurrentChapter != 6)
                CamTarget.transform.position = new Vector3(lastPos.x, 1.1f, lastPos.z);
            else
                CamTarget.transform.position = new Vector3(lastPos.x, lastPos.y + 1.1f, lastPos.z);
        }
    }

    /// <summary>
    /// Draws Path smoothed from the player's current position and moves CamTarget above its last
    /// point. The inserted start keeps the list non-empty, so the indexing below is valid.
    /// </summary>
    public void UpdateCritterPath()
    {
        List<Vector3> path = new List<Vector3>();

        for (int i = 0; i < Path.Count; i++)
        {
            path.Add(Path[i]);
        }

        path.Insert(0, Player.Object.CachedTransform.position);

        UpdatePath(path, true);
        if (Player.CurrentChapter != 6)
            CamTarget.transform.position = new Vector3(path[path.Count - 1].x, 1.1f, path[path.Count - 1].z);
        else
            CamTarget.transform.position = new Vector3(path[path.Count - 1].x, path[path.Count - 1].y + 1.1f, path[path.Count - 1].z);
    }

    public void UpdatePath(List<Vector3> path)
    {
        UpdatePath(path, false);
    }

    /// <summary>
    /// With fewer than two points, the line is hidden and its positions cleared.
    /// </summary>
    public void UpdatePath(List<Vector3> path, bool smooth)
    {
        if (path.Count > 1)
        {
            if (smooth)
                path = PostProcessSplines.CatmullRom(path.ToArray(), 3).ToList();
 
            lineRenderer.GetComponent<Renderer>().enabled = true;
            lineRenderer.positionCount = path.Count;
            
            // Chapter 6 draws one unit above the stored heights; other chapters draw points as
            // stored, which the flattening elsewhere usually places at y = 1.
            if (Player.CurrentChapter != 6)
            {
                for (int i = 0; i < path.Count; i++)
                {
                    lineRenderer.SetPosition(i, path[i]);
                }
            }
            else
            {
                for (int i = 0; i < path.Count; i++)
                {
                    lineRenderer.SetPosition(i, new Vector3(path[i].x, path[i].y + 1, path[i].z));
                }
            }
        }
        else
        {
            lineRenderer.GetComponent<Renderer>().enabled = false;
            lineRenderer.positionCount = 0;
        }
    }

    /// <summary>
    /// Ends GetFinalPath's wait with a successful result.
    /// </summary>
    public void PathComplete(Vector3[] newPoints)
    {
        SearchingPath = false;
        CalculatedPath = newPoints.AsEnumerable();
    }

    /// <summary>
    /// Ends the wait and makes GetFinalPath skip the segment.
    /// </summary>
    public void PathError()
    {
        SearchingPath = false;
        SearchFailed = true;
    }

    /// <summary>
    /// Returns true when the segment between the points hits the collision or static-object layers,
    /// meaning the view is obstructed.
    /// </summary>
    public bool CheckLineOfSight(Vector3 from, Vector3 to)
    {
        int layer = 1 << REGame.CollisionLayer;
        layer = layer | 1 << REGame.StaticObjectsLayer;
        return Physics.Linecast(from, to, layer);
    }

    /// <summary>
    /// Rotates the player's forward 90 degrees about y, so forward (0,0,1) gives (-1,0,0). Outside
    /// chapter 6 the vertical part is zeroed. Two lines are cast toward the target from points one
    /// unit behind the player at half collider height, offset left and right by half the collider
    /// width. The method returns true if either line hits.
    /// </summary>
    public bool CheckLineOfSightFromPlayer(Vector3 to)
    {
        Vector3 localLeft = Player.Object.CachedTransform.forward;
        float temp = localLeft.x;
        localLeft.x = -localLeft.z;
        if (Player.CurrentChapter != 6)
            localLeft.y = 0;
        localLeft.z = temp;

        Vector3 backPoint = Player.Object.CachedTransform.position + Player.Object.CachedTransform.forward * -1f;
        backPoint.y += Player.Object.CachedCollider.bounds.size.y * 0.5f;
        Vector3 leftPoint = backPoint + localLeft * Player.Object.CachedCollider.bounds.size.x * 0.5f;
        Vector3 rightPoint = backPoint - localLeft * Player.Object.CachedCollider.bounds.size.x * 0.5f;
        int layer = 1 << REGame.CollisionLayer;
        layer = layer | 1 << REGame.StaticObjectsLayer;
        if (Physics.Linecast(rightPoint, to, layer) || Physics.Linecast(leftPoint, to, layer))
        {
            return true;
        }
        return false;
    }
}
