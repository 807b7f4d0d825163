/*
 * Wandering enemy that flies to randomly chosen path nodes. Think drops any current route, picks a
 * random node and requests a route to it from the collider centre. Update advances along the
 * waypoints and feeds the current one into currentTarget before the base Update. LateUpdate draws
 * the route for debugging.
 */
using UnityEngine;

public class BFAiNeutral : BFAiBase
{	
	public BFPathfinding.FinishedPath currentPath;

	#region implemented abstract members of BFAiBase
	
	public override void Update ()
	{
		if (IslandsManager.Instance.currentGameObject.isRunning && currentPath != null)
		{
			if (((currentPath.node - transform.position).sqrMagnitude < initialPointDistSq))
			{
				// Running out of waypoints does not call Think here; currentTarget keeps the last
				// node until Think is called.
				currentPath = currentPath.next;
			}
			
			if (currentPath != null)
			{
				currentTarget = currentPath.node;
			}
		}
		
		base.Update ();
	}
	
	protected override void Think ()
	{
		if (currentPath != null)
		{
			RaycastHit2D hit;
			Vector3 myPos = transform.position + new Vector3(collider.offset.x, collider.offset.y, 0);
			float dist = (currentPath.node - myPos).magnitude;
			hit = Physics2D.CircleCast(myPos,
			                           BFPathfinding.Instance.radius,
			                           currentPath.node - myPos,
			                           dist,
			                           1 << LayerMask.NameToLayer("Level"));
			
			currentPath = null;
		}
		
		if (currentPath == null)
		{
			BFPathNode node = BFPathfinding.Instance.GetRandomTarget();
			// The node is cast to Component only to reach its transform for the target position.
			currentPath = BFPathfinding.Instance.GetPath (transform.position + new Vector3(collider.offset.x, collider.offset.y, 0), (node as Component).transform.position);

		}
		fly = true;
	}
	
	#endregion
	
	public void LateUpdate()
	{
		if (currentPath != null)
		{
			BFPathfinding.FinishedPath iter = currentPath;
			Vector3 p = transform.position + new Vector3(collider.offset.x, collider.offset.y, 0);
			while (iter != null)
			{
				Debug.DrawLine(p, iter.node);
				p = iter.node;
				iter = iter.next;
			}
		}
		
		Debug.DrawLine(transform.position, (transform.position + lastAccel), Color.red);
	}
};
