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
        _Target = (GameObject) Instantiate(ResourceManager.GetPrefab("TargetPrefab"));
	}

	public void UpdatePath(List<Vector3> points)
	{
		sections.Clear();

        // Points are raised one unit. Sections are inserted at the front, so sections[0] is the
        // path's end.
        var path = Interpolate.NewCatmullRom(points.ToArray(), 1, false).ToList();

        if (path.Count > 1)
        {
            for (int i = 0; i < path.Count; i++)
            {
                var section = new TronTrailSection();
                section.point = path[i] + Vector3.up;
                // Moves this object to each point to get its side direction. It ends at the last
                // point, facing back along the path. The first point keeps the earlier rotation.
                transform.position = section.point;

                if (i > 0)
                {
                    transform.LookAt(path[i - 1] + Vector3.up);
                    section.upDir = transform.TransformDirection(Vector3.left);
                }
                else
                {
                    section.upDir = transform.TransformDirection(Vector3.left);
                }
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
		// Cleared before new arrays go in, so old triangles never index past the new vertex count.
		mesh.Clear();
		if (sections.Count < 2)
            return;

		// Read after the loop so vertices are local to that final pose.
		Matrix4x4 worldToLocal = _Transform.worldToLocalMatrix;

	    Vector3[] vertices = null;
	    Vector3[] normals = null;

        vertices = new Vector3[sections.Count];
        normals = new Vector3[sections.Count];
        for (int i = 0; i < sections.Count; i++)
        {
            // These are the strip's two edges, one unit to either side of the point, so the strip
            // is 2 units wide. Even vertices take one edge, odd ones the other.
            vertices[i] = sections[i].point + sections[i].upDir;
            normals[i] = sections[i].point - sections[i].upDir;
        }

        Vector3[] arg = vertices.ToArray();
        Vector3[] arg2 = normals.ToArray();
        if (arg.Length > 0)
        {
            Vector3[] array = new Vector3[arg.Length * 2];
            Color[] array2 = new Color[arg.Length * 2];
            List<float> list = new List<float>();
            float num = 0f;
            for (int j = 0; j < arg.Length; j++)
            {
                array[j * 2] = worldToLocal.MultiplyPoint(arg2[j]);
                array[j * 2 + 1] = worldToLocal.MultiplyPoint(arg[j]);
                if (j > 0)
                {
                    float num2 = (Vector3.Distance(array[j * 2], array[(j - 1) * 2]) + Vector3.Distance(array[j * 2 + 1], array[(j - 1) * 2 + 1])) / 2f;
                    num += num2;
                    list.Add(num2);
                }

                array2[j * 2] = Color.white;
                array2[j * 2 + 1] = Color.white;
            }

            // Repeats the first segment length so the list has one entry per section. Having at
            // least two sections guarantees the first entry exists.
            list.Insert(0, list[0]);

            int[] array3 = new int[(arg.Length - 1) * 2 * 3];
            // Two triangles per segment. With 3 sections the triangles are (0,1,2), (2,1,3),
            // (2,3,4) and (4,3,5).
            for (int k = 0; k < array3.Length / 6; k++)
            {
                array3[k * 6] = k * 2;
                array3[k * 6 + 1] = k * 2 + 1;
                array3[k * 6 + 2] = k * 2 + 2;
                array3[k * 6 + 3] = k * 2 + 2;
                array3[k * 6 + 4] = k * 2 + 1;
                array3[k * 6 + 5] = k * 2 + 3;
            }

            Vector2[] array4 = new Vector2[array.Length];
            array4[0] = new Vector2(0f, 0f);
            float num3 = list.Count - 1;
            if (array.Length > 1)
            {
                array4[0] = new Vector2(1f, 0f);
                array4[1] = new Vector2(0f, 1f);
                // u is 1 on even vertices and 0 on odd ones. Both vertices of a section take its
                // index divided by sections minus one as v.
                for (int l = 1; l < array.Length; l++)
                {
                    if (l % 2 != 0)
                        array4[l] = new Vector2(0f, (l - 1) / 2 / num3);
                    else array4[l] = new Vector2(1f, l / 2 / num3);
                }
            }

            mesh.vertices = array;
            mesh.colors = array2;
            mesh.uv = array4;
            mesh.triangles = array3;
            mesh.RecalculateNormals();

            // Marker sits 1.1 units up, just above the trail's one-unit lift.
            _Target.transform.position = path[path.Count - 1] + (Vector3.up * 1.1f);
            _Target.GetComponent<Renderer>().enabled = true;
        }
    }
}
