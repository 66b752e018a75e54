/*
 * Lists the threading options for a graph update and, in Pathfinding, whether a ray points up,
 * down or both ways.
 */
using UnityEngine;

public enum GraphUpdateThreading
{
    /// <summary>Call on Unity's thread</summary>
    UnityThread,

    /// <summary>Call from a separate thread</summary>
    SeparateThread,

    SeparateAndUnityInit
}

namespace Pathfinding
{
    public enum RayDirection
    {
        Up,
        Down,
        Both
    }
}
