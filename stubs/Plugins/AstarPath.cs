// Stand-in for the A* Pathfinding Project's old grid API: AstarPath, Int3 and Node, with a real A* search.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cell of the grid: x and z count CellSize steps across the ground, y counts them upwards.
/// </summary>
public struct Int3
{
    public int x;
    public int y;
    public int z;

    public Int3(int x, int y, int z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }
}

public class Node
{
    internal Int3 pos;
    public Vector3 vectorPos;
    public bool walkable;
}

/// <summary>
/// The grid is made on each query from the scene's colliders at that moment, so doors that move
/// and colliders that switch off count at once:
/// - ground: colliders on layer 8 (the "Pathfinding" floor that LineDrawer draws on). When the
///   scene has any, a cell is walkable only with its centre over one of them, and it stands on
///   the highest of their tops there. Without any, the whole plane is ground at the asked height,
///   and a search stays within SearchMargin cells of the box around its two ends.
/// - obstacles: every other enabled, non-trigger collider on an active object, except those of
///   moving characters (objects with a CharacterController), whose bounds overlap the cell across
///   and rise between 0.25 and 2.5 units above the cell's ground.
/// Cells are CellSize units square; moves go to the eight neighbours, never cutting a blocked
/// corner.
/// </summary>
public static class AstarPath
{
    const float CellSize = 1f;
    const int GroundLayer = 8;
    const int SearchMargin = 20;
    const int NearestRange = 10;

    // The last node that GetNearest answered.
    public static Node LastValidNode;

    public static Int3 ToLocal(Vector3 position)
    {
        return new Int3(Mathf.FloorToInt(position.x / CellSize), Mathf.RoundToInt(position.y / CellSize), Mathf.FloorToInt(position.z / CellSize));
    }

    public static Node GetNode(Int3 pos)
    {
        return new Grid(pos.y * CellSize).Get(pos.x, pos.z);
    }

    /// <summary>
    /// The node itself when walkable (or when walkable is false), else the closest walkable node
    /// within NearestRange cells, else the last one answered, else the node itself.
    /// </summary>
    public static Node GetNearest(Node node, bool walkable)
    {
        Node found = !walkable || node.walkable ? node : new Grid(node.vectorPos.y).Nearest(node.pos.x, node.pos.z);
        if (found != null)
        {
            LastValidNode = found;
        }
        return found ?? LastValidNode ?? node;
    }

    /// <summary>
    /// The way from start to end as world points: start first, then the turns, then end (or the
    /// walkable cell nearest to it). Heights run evenly from start to end. Null when there is no way.
    /// </summary>
    internal static List<Vector3> FindPath(Vector3 start, Vector3 end)
    {
        Grid grid = new Grid(start.y);
        Int3 s = ToLocal(start);
        Int3 e = ToLocal(end);
        Node goal = grid.Get(e.x, e.z);
        if (!goal.walkable)
        {
            goal = grid.Nearest(goal.pos.x, goal.pos.z);
            if (goal == null)
            {
                return null;
            }
            end = new Vector3(goal.vectorPos.x, end.y, goal.vectorPos.z);
        }
        int gx = goal.pos.x, gz = goal.pos.z;
        if (!grid.hasGround)
        {
            grid.SetArea(Mathf.Min(s.x, gx) - SearchMargin, Mathf.Min(s.z, gz) - SearchMargin, Mathf.Max(s.x, gx) + SearchMargin, Mathf.Max(s.z, gz) + SearchMargin);
        }

        // A* over cells; the start cell counts as open even when something overlaps it.
        var cost = new Dictionary<long, float> { { Key(s.x, s.z), 0f } };
        var cameFrom = new Dictionary<long, long>();
        var closed = new HashSet<long>();
        var open = new SortedSet<(float f, long key)> { (Heuristic(s.x, s.z, gx, gz), Key(s.x, s.z)) };
        long goalKey = Key(gx, gz);
        while (open.Count > 0)
        {
            var current = open.Min;
            open.Remove(current);
            long k = current.key;
            if (k == goalKey)
            {
                return Build(cameFrom, goalKey, start, end);
            }
            if (!closed.Add(k))
            {
                continue;
            }
            int cx = (int)(k >> 32), cz = (int)k;
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dz = -1; dz <= 1; dz++)
                {
                    int nx = cx + dx, nz = cz + dz;
                    long nk = Key(nx, nz);
                    if ((dx == 0 && dz == 0) || closed.Contains(nk) || !grid.Walkable(nx, nz))
                    {
                        continue;
                    }
                    if (dx != 0 && dz != 0 && (!grid.Walkable(cx + dx, cz) || !grid.Walkable(cx, cz + dz)))
                    {
                        continue;
                    }
                    float g = cost[k] + (dx != 0 && dz != 0 ? 1.41421356f : 1f);
                    if (cost.TryGetValue(nk, out float old) && old <= g)
                    {
                        continue;
                    }
                    cost[nk] = g;
                    cameFrom[nk] = k;
                    open.Add((g + Heuristic(nx, nz, gx, gz), nk));
                }
            }
        }
        return null;
    }

    static List<Vector3> Build(Dictionary<long, long> cameFrom, long goalKey, Vector3 start, Vector3 end)
    {
        var cells = new List<long> { goalKey };
        while (cameFrom.TryGetValue(cells[cells.Count - 1], out long prev))
        {
            cells.Add(prev);
        }
        cells.Reverse();

        // Keeps only the cells where the direction turns.
        var points = new List<Vector3> { start };
        for (int i = 1; i < cells.Count - 1; i++)
        {
            long a = cells[i - 1], b = cells[i], c = cells[i + 1];
            if ((int)(b >> 32) - (int)(a >> 32) != (int)(c >> 32) - (int)(b >> 32) || (int)b - (int)a != (int)c - (int)b)
            {
                points.Add(new Vector3(((int)(b >> 32) + 0.5f) * CellSize, 0f, ((int)b + 0.5f) * CellSize));
            }
        }
        points.Add(end);
        for (int i = 1; i < points.Count - 1; i++)
        {
            Vector3 p = points[i];
            p.y = start.y + (end.y - start.y) * i / (points.Count - 1);
            points[i] = p;
        }
        return points;
    }

    static long Key(int x, int z)
    {
        return ((long)x << 32) | (uint)z;
    }

    static float Heuristic(int x, int z, int gx, int gz)
    {
        int dx = Mathf.Abs(x - gx), dz = Mathf.Abs(z - gz);
        return Mathf.Max(dx, dz) + 0.41421356f * Mathf.Min(dx, dz);
    }

    /// <summary>
    /// The scene's ground and obstacles at one moment, with the walkable test per cell.
    /// </summary>
    class Grid
    {
        readonly List<Bounds> ground = new List<Bounds>();
        readonly List<Bounds> obstacles = new List<Bounds>();
        readonly Dictionary<long, bool> walkable = new Dictionary<long, bool>();
        readonly float height;
        internal readonly bool hasGround;
        bool limited;
        int minX, minZ, maxX, maxZ;

        internal Grid(float height)
        {
            this.height = height;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || c.isTrigger)
                {
                    continue;
                }
                if (c.gameObject.layer == GroundLayer)
                {
                    ground.Add(c.bounds);
                }
                else if (c.GetComponent<CharacterController>() == null)
                {
                    obstacles.Add(c.bounds);
                }
            }
            hasGround = ground.Count > 0;
        }

        internal void SetArea(int minX, int minZ, int maxX, int maxZ)
        {
            limited = true;
            this.minX = minX;
            this.minZ = minZ;
            this.maxX = maxX;
            this.maxZ = maxZ;
        }

        internal Node Get(int x, int z)
        {
            return new Node
            {
                pos = new Int3(x, Mathf.RoundToInt(height / CellSize), z),
                vectorPos = new Vector3((x + 0.5f) * CellSize, height, (z + 0.5f) * CellSize),
                walkable = Walkable(x, z)
            };
        }

        // Rings outward up to NearestRange cells; the closest walkable cell centre wins.
        internal Node Nearest(int x, int z)
        {
            for (int r = 1; r <= NearestRange; r++)
            {
                Node best = null;
                float bestDist = float.MaxValue;
                for (int dx = -r; dx <= r; dx++)
                {
                    for (int dz = -r; dz <= r; dz++)
                    {
                        if (Mathf.Abs(dx) != r && Mathf.Abs(dz) != r)
                        {
                            continue;
                        }
                        if (Walkable(x + dx, z + dz) && dx * dx + dz * dz < bestDist)
                        {
                            bestDist = dx * dx + dz * dz;
                            best = Get(x + dx, z + dz);
                        }
                    }
                }
                if (best != null)
                {
                    return best;
                }
            }
            return null;
        }

        internal bool Walkable(int x, int z)
        {
            if (limited && (x < minX || x > maxX || z < minZ || z > maxZ))
            {
                return false;
            }
            long key = Key(x, z);
            if (walkable.TryGetValue(key, out bool known))
            {
                return known;
            }

            Vector3 centre = new Vector3((x + 0.5f) * CellSize, 0f, (z + 0.5f) * CellSize);
            float floor = hasGround ? float.MinValue : height;
            foreach (Bounds b in ground)
            {
                if (centre.x >= b.min.x && centre.x <= b.max.x && centre.z >= b.min.z && centre.z <= b.max.z)
                {
                    floor = Mathf.Max(floor, b.max.y);
                }
            }
            bool open = floor > float.MinValue;
            for (int i = 0; open && i < obstacles.Count; i++)
            {
                Bounds b = obstacles[i];
                open = b.max.x <= x * CellSize || b.min.x >= (x + 1) * CellSize
                    || b.max.z <= z * CellSize || b.min.z >= (z + 1) * CellSize
                    || b.max.y <= floor + 0.25f || b.min.y >= floor + 2.5f;
            }
            walkable[key] = open;
            return open;
        }
    }
}
