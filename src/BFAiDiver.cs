/*
 * Dive-bombing enemy run by a small state machine. Think picks Soar when the player is above or
 * close to its height, Aim when the player is more than 80 units away horizontally, and Dive
 * otherwise, and each choice builds a new waypoint list. Update follows the list and, on reaching
 * its end, resets the state to None and thinks again.
 */
using UnityEngine;

public class BFAiDiver : BFAiBase
{
	public BFPathfinding.FinishedPath currentPath;
	Vector3 lastPlayerPos;
	public State currentState;
	/// <summary>
	/// World height that Soar climbs to; only the player's x is kept.
	/// </summary>
	public float skyPos = 900f;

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
					currentState = State.None;
					Think();
				}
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
		Vector3 playerPos = BFPlayer.Player.GetBalloonPos();

		// A Soar still in progress is cancelled when Think runs. A Soar state with no path stays
		// Soar, and the branch below then does nothing.
		if (currentState == State.Soar && currentPath != null)
		{
			RaycastHit2D hit;
			Vector3 myPos = transform.position + new Vector3(collider.offset.x, collider.offset.y, 0);
			float dist = (currentPath.node - myPos).magnitude;
			hit = Physics2D.CircleCast(myPos,
			                           BFPathfinding.Instance.radius,
			                           currentPath.node - myPos,
			                           dist,
			                           1 << LayerMask.NameToLayer("Level"));
			
			currentState = State.None;
		}

		if (currentState != State.Soar)
		{
			// Example: at y 500, a player at y 480 passes 480 > 468 and triggers Soar; a player at
			// y 400 and 100 units away in x triggers Aim.
			if (playerPos.y > transform.position.y - 32)
			{
				currentState = State.Soar;
				Soar(playerPos);
			}
			else if (Mathf.Abs (playerPos.x - transform.position.x) > 80)
			{
				currentState = State.Aim;
				Aim (playerPos);
			}
			else
			{
				currentState = State.Dive;
				Dive(playerPos);
			}
		}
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

	void Soar(Vector3 playerPos)
	{
		playerPos.y = skyPos;
		currentPath = BFPathfinding.Instance.GetPath (transform.position + new Vector3(collider.offset.x, collider.offset.y, 0), playerPos);
		fly = true;
	}

	void Aim(Vector3 playerPos)
	{
		playerPos.y = transform.position.y;
		currentPath = BFPathfinding.Instance.GetPath (transform.position + new Vector3(collider.offset.x, collider.offset.y, 0), playerPos);
		fly = true;
	}

	void Dive(Vector3 playerpos)
	{
		fly = true;
		// Dive skips the pathfinder and uses a single waypoint aimed at the player's position as
		// taken when Think ran.
		currentPath = new BFPathfinding.FinishedPath (playerpos, null);
	}

	public enum State
	{
		None,
		Soar,
		Aim,
		Dive
		
	};
};
