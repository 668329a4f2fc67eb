/*
 * Builds a ribbon mesh along a smoothed path and marks its end with a separate target object.
 * UpdatePath passes the points through Interpolate.NewCatmullRom and lifts each result one unit.
 * It finds a sideways direction per point by moving and aiming this object's own transform. The
 * sections, stored last point first, become two vertices each, joined into a strip of triangles
 * with UVs running along it. A path of one point or none clears the mesh and hides the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("FX/Swing Trail")]
[RequireComponent(typeof(MeshFilter))]
public class SwingTrail : MonoBehaviour
{
	public Transform _Transform;
	public Renderer _Renderer;
	private MeshFilter _MeshFilter;
    private GameObject _Target;                
    
    public float height = 2f;
	public float minDistance = 0.1f;
	private List<TronTrailSection> sections = new List<TronTrailSection>();

	public struct TronTrailSection
	{
		public Vector3 point;
		public Vector3 upDir;
	}

	private void Awake()
	{
		_Renderer = GetComponent<Renderer>();
		_Transform = transform;
		_MeshFilter = GetComponent<MeshFilter>();
        // One target object is created per trail and reused by every UpdatePath call.
        _Target = Instantiate(ResourceManager.GetPrefab("TargetPrefab"));
	}

	public void UpdatePath(List<Vector3> points)
	{
		sections.Clear();

        var path = Interpolate.NewCatmullRom(points.ToArray(), 1, false).ToList();

        if (path.Count > 1)
        {
            for (int i = 0; i < path.Count; i++)
            {
                var section = new TronTrailSection();
                section.point = path[i] + Vector3.up;
                // Moving the transform here leaves the object at the last path point, and
                // worldToLocal below is read from that pose.
                transform.position = section.point;

                // Facing the previous point, local left is a unit vector across the path; the
                // first point keeps whatever rotation the transform already had.
                if (i > 0)
                {
                    transform.LookAt(path[i - 1] + Vector3.up);
                    section.upDir = transform.TransformDirection(Vector3.left);
                }
                else
                {
                    section.upDir = transform.TransformDirection(Vector3.left);
                }
                // Inserting at 0 reverses the order, so sections[0] holds the last path point.
                sections.Insert(0, section);
            }
        }
        else
        {
            _MeshFilter.mesh.Clear();
            _Target.GetComponent<Renderer>().enabled = false;

            return;
        }

        var mesh = _MeshFilter.mesh;
		mesh.Clear();
		if (sections.Count < 2)
            return;

		Matrix4x4 worldToLocal = _Transform.worldToLocalMatrix;

        Vector3[] leftEdge = new Vector3[sections.Count];
        Vector3[] rightEdge = new Vector3[sections.Count];
        for (int i = 0; i < sections.Count; i++)
        {
            // upDir has length 1, so the ribbon is 2 units wide.
            leftEdge[i] = sections[i].point + sections[i].upDir;
            rightEdge[i] = sections[i].point - sections[i].upDir;
        }

        if (leftEdge.Length > 0)
        {
            Vector3[] meshVertices = new Vector3[leftEdge.Length * 2];
            Color[] colors = new Color[leftEdge.Length * 2];
            List<float> segmentLengths = new List<float>();
            float totalLength = 0f;
            for (int j = 0; j < leftEdge.Length; j++)
            {
                meshVertices[j * 2] = worldToLocal.MultiplyPoint(rightEdge[j]);
                meshVertices[j * 2 + 1] = worldToLocal.MultiplyPoint(leftEdge[j]);
                if (j > 0)
                {
                    float segmentLength = (Vector3.Distance(meshVertices[j * 2], meshVertices[(j - 1) * 2]) + Vector3.Distance(meshVertices[j * 2 + 1], meshVertices[(j - 1) * 2 + 1])) / 2f;
                    totalLength += segmentLength;
                    segmentLengths.Add(segmentLength);
                }

                colors[j * 2] = Color.white;
                colors[j * 2 + 1] = Color.white;
            }

            // Repeating the first length gives one entry per section.
            segmentLengths.Insert(0, segmentLengths[0]);

            // There are two triangles of three indices per gap between sections, so 3 sections
            // give 12 indices.
            int[] triangles = new int[(leftEdge.Length - 1) * 2 * 3];
            for (int k = 0; k < triangles.Length / 6; k++)
            {
                // Quad k uses vertices 2k to 2k+3, split into triangles (2k, 2k+1, 2k+2) and
                // (2k+2, 2k+1, 2k+3).
                triangles[k * 6] = k * 2;
                triangles[k * 6 + 1] = k * 2 + 1;
                triangles[k * 6 + 2] = k * 2 + 2;
                triangles[k * 6 + 3] = k * 2 + 2;
                triangles[k * 6 + 4] = k * 2 + 1;
                triangles[k * 6 + 5] = k * 2 + 3;
            }

            Vector2[] uvs = new Vector2[meshVertices.Length];
            uvs[0] = new Vector2(0f, 0f);
            float lastSection = segmentLengths.Count - 1;
            if (meshVertices.Length > 1)
            {
                uvs[0] = new Vector2(1f, 0f);
                uvs[1] = new Vector2(0f, 1f);
                // u is 1 on even vertices and 0 on odd ones. Both vertices of a section take its
                // index divided by sections minus one as v.
                for (int l = 1; l < meshVertices.Length; l++)
                {
                    // The division by 2 is integer division before the float divide: with 3
                    // sections, vertices 2 and 3 get v 0.5 and vertices 4 and 5 get 1.
                    if (l % 2 != 0)
                        uvs[l] = new Vector2(0f, (l - 1) / 2 / lastSection);
                    else uvs[l] = new Vector2(1f, l / 2 / lastSection);
                }
            }

            mesh.vertices = meshVertices;
            mesh.colors = colors;
            mesh.uv = uvs;
            mesh.triangles = triangles;
            mesh.RecalculateNormals();

            // Raising it 1.1 sits the target just above the trail, which runs 1 unit above the
            // path.
            _Target.transform.position = path[path.Count - 1] + (Vector3.up * 1.1f);
            _Target.GetComponent<Renderer>().enabled = true;
        }
    }
}
