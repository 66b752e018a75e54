/*
 * A 2D line in the RVO namespace, held as a point and a direction vector.
 */
using Pathfinding.Util;
using UnityEngine;

namespace Pathfinding.RVO {
	public struct Line {
		public Vector2 point;
		public Vector2 dir;
	}
}
