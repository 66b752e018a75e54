/*
 * Delegate signatures for path, scan, progress, graph and node callbacks, plus enums for log
 * level, debug display and path completion state.
 */
using System;
using Pathfinding;


public delegate void OnPathDelegate(Path p);
public delegate void OnScanDelegate(AstarPath script);
public delegate void OnVoidDelegate();
public delegate void OnScanStatus(Progress progress);
public delegate void OnGraphDelegate(NavGraph graph);

public delegate void NodeDelegate(GraphNode node);

public delegate UnityEngine.Vector3[] GetNextTargetDelegate(Path p, UnityEngine.Vector3 currentPosition);

public enum PathLog
{
    None,
    Normal,
    Heavy,
    /// <summary>
    /// The explicit 3 matches the implicit sequence, so OnlyErrors still gets 4.
    /// </summary>
    InGame = 3,
    OnlyErrors
}

public enum GraphDebugMode
{
    Areas,
    G,
    H,
    F,
    Penalty,
    Connections,
    Tags
}

public enum PathCompleteState
{
    NotCalculated,
    Error,
    Complete,
    Partial
}
