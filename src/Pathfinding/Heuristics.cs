/*
 * Distance heuristics for path search, and the modes for heuristic optimization.
 */
using UnityEngine;
using System;
using Pathfinding.Util;

public enum Heuristic {
	Manhattan,

	DiagonalManhattan,

	Euclidean,

	None
}

namespace Pathfinding {
	public enum HeuristicOptimizationMode {
		None,

		Random,

		RandomSpreadOut,

		Custom
	}
}
