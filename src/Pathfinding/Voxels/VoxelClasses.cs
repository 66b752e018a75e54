/*
 * Voxel data. A contour keeps a vertex count beside two vertex arrays, plus region and area ids. A
 * mesh pairs Int3 vertices with triangle indices.
 */
using UnityEngine;
using Pathfinding.RVO;
using Pathfinding.Voxels;
using UnityEngine.Assertions;

namespace Pathfinding.Voxels {
    public struct VoxelContour {
        public int nverts;
        public int[] verts;
        public int[] rverts;
        public int reg;
        public int area;
    }

    public struct VoxelMesh {
        public Int3[] verts;
        public int[] tris;
    }
}
