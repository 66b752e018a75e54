using Pathfinding;
using UnityEngine;

/// <summary>
/// Keeps the A* grid graph centred on this transform (creatures find paths only inside the graph): the centre
/// follows, snapped to whole nodes, once the transform is updateDistance nodes away from it.
/// </summary>
public class GridGraphMover : MonoBehaviour
{
	[SerializeField]
	private float updateDistance = 10f;

	void Start()
	{
		Move(AstarPath.active.astarData.gridGraph);
	}

	void Update()
	{
		GridGraph graph = AstarPath.active.astarData.gridGraph;
		Vector3 offset = transform.position - graph.center;
		offset.y = 0f;
		if (offset.magnitude > updateDistance * graph.nodeSize)
			Move(graph);
	}

	private void Move(GridGraph graph)
	{
		Vector3 position = transform.position;
		graph.center = new Vector3(Mathf.Round(position.x / graph.nodeSize) * graph.nodeSize, position.y,
			Mathf.Round(position.z / graph.nodeSize) * graph.nodeSize);
	}
}
