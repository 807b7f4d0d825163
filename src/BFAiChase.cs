/*
 * Chases the player's balloon along a waypoint list from BFPathfinding. Update pops each waypoint
 * once the enemy is within initialPointDistSq of it, then copies the current one into
 * currentTarget before the base Update runs. When the list runs out, Think asks for a new route
 * from the collider centre to the balloon. LateUpdate draws the remaining route and the last
 * acceleration as debug lines.
 */
using UnityEngine;

public class BFAiChase : BFAiBase
{
	public BFPathfinding.FinishedPath currentPath;
	Vector3 lastPlayerPos;

	#region implemented abstract members of BFAiBase

	public override void Update ()
	{
		if (IslandsManager.Instance.currentGameObject.isRunning && currentPath != null)
		{
			if (((currentPath.node - transform.position).sqrMagnitude < initialPointDistSq))
			{
				currentPath = currentPath.next;
				if (currentPath == null)
				{
					Think();
				}
			}

			currentTarget = currentPath.node;
		}

		base.Update ();
	}

	protected override void Think ()
	{
		Vector3 playerPos = BFPlayer.Player.GetBalloonPos();
		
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
		
		// The block above clears any existing path, so a new route is requested on every Think.
		// 30000 is a squared distance, about 173 units of player movement.
		if (currentPath == null || (playerPos - lastPlayerPos).sqrMagnitude > 30000)
		{
			lastPlayerPos = playerPos;
			currentPath = BFPathfinding.Instance.GetPath (transform.position + new Vector3(collider.offset.x, collider.offset.y, 0), playerPos);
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
