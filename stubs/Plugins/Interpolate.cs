// Stand-in for the Interpolate helper script (Catmull-Rom curves through points).
using System.Collections.Generic;
using UnityEngine;

public static class Interpolate
{
    /// <summary>
    /// Points on a Catmull-Rom curve through the nodes: `slices` per stretch, then the last node
    /// (with loop, the stretch back to the first node instead). Fewer than two nodes come back as they are.
    /// </summary>
    public static IEnumerable<Vector3> NewCatmullRom(Vector3[] nodes, int slices, bool loop)
    {
        int n = nodes.Length;
        if (n < 2)
        {
            foreach (Vector3 node in nodes)
            {
                yield return node;
            }
            yield break;
        }
        slices = Mathf.Max(1, slices);
        int stretches = loop ? n : n - 1;
        for (int i = 0; i < stretches; i++)
        {
            Vector3 p0 = nodes[loop ? (i - 1 + n) % n : Mathf.Max(i - 1, 0)];
            Vector3 p1 = nodes[i];
            Vector3 p2 = nodes[(i + 1) % n];
            Vector3 p3 = nodes[loop ? (i + 2) % n : Mathf.Min(i + 2, n - 1)];
            for (int s = 0; s < slices; s++)
            {
                float t = (float)s / slices;
                yield return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t)
                    + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t));
            }
        }
        yield return loop ? nodes[0] : nodes[n - 1];
    }
}
