// Stands in for the A* Pathfinding Project's Seeker component: path requests, searched at once on the active grid graph.
using Pathfinding;
using UnityEngine;

public class Seeker : MonoBehaviour
{
    /// <summary>Called with every path that a request without its own callback finds.</summary>
    public OnPathDelegate pathCallback;

    public Path StartPath(Vector3 start, Vector3 end) { return StartPath(start, end, null); }

    /// <summary>Searches at once (colliders of this object and its children do not block) and calls the callback
    /// before returning; without an AstarPath the path is an error.</summary>
    public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
    {
        Path path = AstarPath.active != null && AstarPath.active.astarData.gridGraph != null
            ? AstarPath.active.astarData.gridGraph.FindPath(start, end, transform)
            : new Path { error = true };
        OnPathDelegate call = callback ?? pathCallback;
        if (call != null) call(path);
        return path;
    }
}
