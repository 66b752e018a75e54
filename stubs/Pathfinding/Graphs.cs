// Stands in for the A* Pathfinding Project's graph classes (3.x shape): AstarPath, AstarData, a grid graph searched with A*, paths and nodes.
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>The scene's pathfinding object; its grid graph serves every Seeker.</summary>
public class AstarPath : MonoBehaviour
{
    public static AstarPath active;
    public AstarData astarData = new AstarData();

    void Awake() { active = this; }
    void OnDestroy() { if (active == this) active = null; }
}

namespace Pathfinding
{
    public class AstarData
    {
        public GridGraph gridGraph = new GridGraph();
    }

    public class NavGraph { }

    /// <summary>
    /// Width × Depth square nodes of nodeSize, centred on center at its height. A node is unwalkable where a
    /// non-trigger collider of the level (not on the "Ground" layer, nor on the "Player" or "Enemy" layers of the actors who
    /// move on it, not the seeker's own) comes within 0.4 of the point 0.5 above it.
    /// Walkability is read from the colliders at each search.
    /// </summary>
    public class GridGraph : NavGraph
    {
        public Vector3 center;
        public int Width = 100, Depth = 100;
        public float nodeSize = 1f;

        List<Collider> m_Obstacles;
        sbyte[] m_Walk;

        Vector3 Position(int x, int z)
        {
            return center + new Vector3((x + 0.5f - Width * 0.5f) * nodeSize, 0f, (z + 0.5f - Depth * 0.5f) * nodeSize);
        }

        bool Cell(Vector3 p, out int x, out int z)
        {
            x = Mathf.FloorToInt((p.x - center.x) / nodeSize + Width * 0.5f);
            z = Mathf.FloorToInt((p.z - center.z) / nodeSize + Depth * 0.5f);
            return x >= 0 && z >= 0 && x < Width && z < Depth;
        }

        bool Walkable(int x, int z)
        {
            if (x < 0 || z < 0 || x >= Width || z >= Depth) return false;
            int i = z * Width + x;
            if (m_Walk[i] == 0) m_Walk[i] = (sbyte)(Blocked(Position(x, z) + Vector3.up * 0.5f) ? -1 : 1);
            return m_Walk[i] > 0;
        }

        bool Blocked(Vector3 p)
        {
            foreach (Collider c in m_Obstacles)
            {
                Bounds b = c.bounds;
                if (c is SphereCollider) { if ((b.center - p).magnitude <= b.extents.x + 0.4f) return true; continue; }
                Vector3 lo = b.min, hi = b.max;
                Vector3 q = new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
                if ((q - p).sqrMagnitude <= 0.16f) return true;
            }
            return false;
        }

        /// <summary>The walkable node nearest to (x, z), searched in growing squares.</summary>
        bool Nearest(ref int x, ref int z)
        {
            for (int r = 0; r < Mathf.Max(Width, Depth); r++)
            {
                int bx = 0, bz = 0, best = int.MaxValue;
                for (int dx = -r; dx <= r; dx++)
                    for (int dz = -r; dz <= r; dz++)
                        if ((Mathf.Abs(dx) == r || Mathf.Abs(dz) == r) && dx * dx + dz * dz < best && Walkable(x + dx, z + dz))
                        { best = dx * dx + dz * dz; bx = x + dx; bz = z + dz; }
                if (best != int.MaxValue) { x = bx; z = bz; return true; }
            }
            return false;
        }

        /// <summary>A* from start to end over 8-neighbour moves (no corner cutting); an error path when either end
        /// lies outside the graph or no route exists. Ends on unwalkable nodes move to the nearest walkable one.</summary>
        internal Path FindPath(Vector3 start, Vector3 end, Transform self)
        {
            var path = new Path();
            int sx, sz, ex, ez;
            if (!Cell(start, out sx, out sz) || !Cell(end, out ex, out ez)) { path.error = true; return path; }

            int mask = ~LayerMask.GetMask("Ground", "Player", "Enemy");
            float reach = 0.5f * nodeSize * Mathf.Sqrt(Width * Width + Depth * Depth) + 1f;
            m_Obstacles = new List<Collider>();
            foreach (Collider c in Physics.OverlapSphere(center + Vector3.up * 0.5f, reach, mask, QueryTriggerInteraction.Ignore))
                if (self == null || !c.transform.IsChildOf(self)) m_Obstacles.Add(c);
            m_Walk = new sbyte[Width * Depth];

            bool exactEnd = Walkable(ex, ez);
            if (!Nearest(ref sx, ref sz) || !Nearest(ref ex, ref ez)) { path.error = true; return path; }

            int n = Width * Depth, s = sz * Width + sx, e = ez * Width + ex;
            var g = new float[n];
            var from = new int[n];
            var closed = new bool[n];
            for (int i = 0; i < n; i++) g[i] = float.PositiveInfinity;
            var open = new PriorityQueue<int, float>();
            g[s] = 0f;
            open.Enqueue(s, 0f);
            while (open.Count > 0 && !closed[e])
            {
                int i = open.Dequeue();
                if (closed[i]) continue;
                closed[i] = true;
                int x = i % Width, z = i / Width;
                for (int dx = -1; dx <= 1; dx++)
                    for (int dz = -1; dz <= 1; dz++)
                    {
                        if ((dx == 0 && dz == 0) || !Walkable(x + dx, z + dz)) continue;
                        bool diagonal = dx != 0 && dz != 0;
                        if (diagonal && (!Walkable(x + dx, z) || !Walkable(x, z + dz))) continue;
                        int j = i + dz * Width + dx;
                        float cost = g[i] + (diagonal ? 1.41421f : 1f);
                        if (cost >= g[j]) continue;
                        g[j] = cost;
                        from[j] = i;
                        float hx = Mathf.Abs(x + dx - ex), hz = Mathf.Abs(z + dz - ez);
                        open.Enqueue(j, cost + Mathf.Max(hx, hz) + 0.41421f * Mathf.Min(hx, hz));
                    }
            }
            if (!closed[e]) { path.error = true; return path; }

            for (int i = e; ; i = from[i])
            {
                Vector3 p = Position(i % Width, i / Width);
                path.path.Insert(0, new GraphNode());
                path.vectorPath.Insert(0, p);
                if (i == s) break;
            }
            if (path.vectorPath.Count == 1) path.vectorPath.Add(path.vectorPath[0]);
            path.vectorPath[0] = start;
            if (exactEnd) path.vectorPath[path.vectorPath.Count - 1] = end;
            return path;
        }
    }

    public class GraphNode { }

    /// <summary>A found path: the nodes and the points to walk (the exact start first); error when none was found.</summary>
    public class Path
    {
        public List<Vector3> vectorPath = new List<Vector3>();
        public List<GraphNode> path = new List<GraphNode>();
        public bool error;
    }

    public struct Int3 { }

    public struct Progress { }

    public struct GraphHitInfo { }

    public class GraphUpdateObject { }
}
