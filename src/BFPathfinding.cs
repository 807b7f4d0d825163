/*
 * Finds routes for the AI across a graph of BFPathNode children gathered in Awake. GetPath returns
 * the target alone when a circle can sweep toward it unblocked. Otherwise it runs A* between the
 * nodes nearest the source and the target, drops leading waypoints the source can already reach,
 * and appends the target. Routes are FinishedPath linked lists of positions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BFPathfinding : MonoBehaviour
{
	public static BFPathfinding Instance { get; private set; }

	/// <summary>
	/// Clearance radius for every circle cast against the Level layer.
	/// </summary>
	public float radius = 60;

	List<BFPathNode> nodes = new List<BFPathNode>();

	
	void Awake()
	{
		Instance = this;

		nodes.Clear();
		nodes.AddRange(GetComponentsInChildren<BFPathNode>());
	}

	public FinishedPath GetPath(Vector3 sourcePos, Vector3 targetPos)
	{
		RaycastHit2D hit;
		// The sweep always reaches 7500 units along the direction, so level geometry beyond the
		// target also counts as blocking.
		hit = Physics2D.CircleCast(sourcePos,
		                          radius,
		                          targetPos - sourcePos,
		                          7500,
		                          1 << LayerMask.NameToLayer("Level"));
		if (!hit)
		{
			return new FinishedPath (targetPos, null);
		}
		
		// Seeding with nodes[0] requires at least one node.
		BFPathNode sourceNode = nodes [0];
		float sourceDist = float.MaxValue;
		BFPathNode targetNode = nodes [0];
		float targetDist = float.MaxValue;
		
		foreach (var node in nodes)
		{
			float dist = (node.transform.position - sourcePos).sqrMagnitude;
			if (sourceDist > dist)
			{
				sourceNode = node;
				sourceDist = dist;
			}
			
			float dist2 = (node.transform.position - targetPos).sqrMagnitude;
			if (targetDist > dist2)
			{
				targetNode = node;
				targetDist = dist2;
			}
		}
		
		// The start cost is the real distance from the source to its nearest node.
		FinishedPath sourceToFirstNode = Astar(sourceNode, targetNode, Mathf.Sqrt(sourceDist));

		if (sourceToFirstNode != null)
		{
			float dist = (sourceToFirstNode.node - sourcePos).magnitude;
			hit = Physics2D.CircleCast(sourcePos,
			                           radius,
			                           sourceToFirstNode.node - sourcePos,
			                           dist,
			                           1 << LayerMask.NameToLayer("Level"));

			// While the source can sweep clear to the next waypoint, the earlier waypoint is
			// dropped. This stops at the first blocked sweep or when one waypoint is left.
			while (!hit && sourceToFirstNode != null && sourceToFirstNode.next != null)
			{
				dist = (sourceToFirstNode.next.node - sourcePos).magnitude;


				hit = Physics2D.CircleCast(sourcePos,
			                           radius,
			                           sourceToFirstNode.next.node - sourcePos,
			                           dist,
			                           1 << LayerMask.NameToLayer("Level"));
				if (!hit)
				{
					sourceToFirstNode = sourceToFirstNode.next;
				}
			}
		}

		// Astar returns null when the goal cannot be reached; the route is then just the target itself.
		if (sourceToFirstNode == null)
		{
			return new FinishedPath (targetPos, null);
		}
		FinishedPath last = sourceToFirstNode;
		while (last.next != null)
		{
			last = last.next;
		}
		last.next = new FinishedPath(targetPos, null);
		
		return sourceToFirstNode;
	}

	public FinishedPath AssemblePath(BFPathNode.Path final)
	{
		// Walking parent links back from the goal and prepending each one gives a list ordered
		// from start to goal.
		FinishedPath result = new FinishedPath (final.node.transform.position, null);
		BFPathNode.Path iter = final;
		while (iter.parent != null)
		{
			result = new FinishedPath(iter.parent.node.transform.position, result);
			iter = iter.parent;
		}
		return result;
	}

	public float Heuristic(BFPathNode node, Vector3 target)
	{
		return (target - node.transform.position).magnitude;
	}

	/// <summary>
	/// Keyed by path cost plus heuristic, so Values[0] holds the lowest key. SortedList forbids
	/// duplicate keys, which is why Visit nudges them.
	/// </summary>
	SortedList<float, BFPathNode.Path> priorityQueue = new SortedList<float, BFPathNode.Path> ();
	List<BFPathNode.Path> visited = new List<BFPathNode.Path> ();

	// astar
	public FinishedPath Astar(BFPathNode start, BFPathNode finish, float currentDist)
	{		
		priorityQueue.Clear ();
		visited.Clear ();

		BFPathNode.Path node0 = new BFPathNode.Path (start, null, currentDist);
		priorityQueue.Add (Heuristic (node0.node, finish.transform.position) + currentDist, node0);

		while (priorityQueue.Count > 0)
		{
			var candidate = priorityQueue.Values [0];
			// The goal is accepted only when it reaches the front of the queue, not when it is
			// first discovered.
			if (candidate.node == finish)
			{
				// found one, assemble the path by moving backwards
				return AssemblePath(candidate);
			}
			else
			{
				priorityQueue.RemoveAt(0);
				Visit(candidate, finish, candidate.distToThis);
				visited.Add(candidate);
			}
		}

		return null;
	}

	public void Visit(BFPathNode.Path start, BFPathNode finish, float currentDist)
	{
		foreach (var neigh in start.node.neighbours)
		{
			BFPathNode.Path candidate = new BFPathNode.Path(neigh, start, start.distToThis + (neigh.transform.position - start.node.transform.position).magnitude);
			// The key is the neighbour's path cost plus its heuristic estimate to the goal.
			float key = candidate.distToThis + Heuristic (neigh, finish.transform.position);
			if (!visited.Contains(candidate) && !priorityQueue.ContainsValue(candidate))
			{
				while (priorityQueue.ContainsKey(key)) {
					// Example: a second candidate with key 120 is stored as 120.001.
					key = key + 0.001f;
				}
				priorityQueue.Add(key, candidate);
			}
		}
	}

	public BFPathNode GetRandomTarget()
	{
		// The upper bound is exclusive, so any node may be picked; an empty list would fail on
		// indexing.
		int r = Random.Range(0, nodes.Count);
		return nodes[r];
	}

	/// <summary>
	/// One waypoint of a route; next is null at its end.
	/// </summary>
	public class FinishedPath
	{
		public Vector3 node;
		public FinishedPath next;
		
		public FinishedPath(Vector3 node, FinishedPath next)
		{
			this.node = node;
			this.next = next;
		}
	};
};
