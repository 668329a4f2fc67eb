// Stand-in for the A* Pathfinding Project's old Seeker component.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds a way at once and answers its own object by message: PathComplete(Vector3[]) with the
/// points (the first, the start itself, left out when removeFirst is set), or PathError().
/// </summary>
public class Seeker : MonoBehaviour
{
    public bool removeFirst;

    public void StartPath(Vector3 start, Vector3 end)
    {
        List<Vector3> points = AstarPath.FindPath(start, end);
        if (points == null)
        {
            SendMessage("PathError", SendMessageOptions.DontRequireReceiver);
            return;
        }
        if (removeFirst)
        {
            points.RemoveAt(0);
        }
        SendMessage("PathComplete", points.ToArray(), SendMessageOptions.DontRequireReceiver);
    }
}
