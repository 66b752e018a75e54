/*
 * Choice of neighbour count per node: four or eight.
 */
using UnityEngine;

namespace Pathfinding {
	public enum NumNeighbours {
		Four,
		Eight
    }
}
