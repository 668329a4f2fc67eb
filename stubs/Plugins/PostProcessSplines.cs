// Stand-in for the A* Pathfinding Project's old spline post-processing (AstarProcess.PostProcessSplines).
using System.Linq;
using UnityEngine;

namespace AstarProcess
{
    public static class PostProcessSplines
    {
        /// <summary>
        /// A Catmull-Rom curve through the points, each stretch cut into `subdivisions` pieces.
        /// </summary>
        public static Vector3[] CatmullRom(Vector3[] path, int subdivisions)
        {
            return Interpolate.NewCatmullRom(path, subdivisions, false).ToArray();
        }
    }
}
