/*
 * Lifecycle stages of a path, in order: created, queued, processing, waiting to return, returned.
 */
using UnityEngine;
using Pathfinding.RVO;
using Pathfinding.Voxels;
using UnityEngine.Assertions;

public enum PathState {
    Created,

    PathQueue,

    Processing,

    ReturnQueue,

    Returned
}
