/*
 * Moves an enemy up and down between y 250 and 600 at 5 × 60 = 300 units per second, starting
 * downward because movingUp starts false. While its first child's sprite is not visible, it casts
 * three downward rays 1000 units long, from its own x and from 50 units to either side. Whenever
 * any ray hits a collider tagged Safe, it steps 50 to 149 units right, and repeated each frame
 * this continues until no ray finds one. Update also sets the animator speed back to 1 each
 * running frame.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CAT_Enemy : MonoBehaviour
{

	private bool movingUp;

	private float maxY = 600f;
	private float minY = 250f;
	private float speed = 5f;
	private float speedfactor = 60f;

	public List<Collider2D> Colliders
	{
		get { return _colliders; }
	}

	private List<Collider2D> _colliders;
	private Animator _animator;

	// Use this for initialization
	void Awake ()
	{
		// Colliders holds every Collider2D on this object and its children.
		_colliders=new List<Collider2D>();
		_animator = GetComponent<Animator>();
		foreach (Collider2D col in GetComponentsInChildren<Collider2D>())
			_colliders.Add(col);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (IslandsManager.Instance.currentGameObject.isRunning)
		{
			CheckPosition();
			Move();	
			if (_animator.speed != 1f)
			{
				_animator.speed = 1f;
			}
		}
	}

	void CheckPosition()
	{
		if (transform.GetChild(0).GetComponent<SpriteRenderer>().isVisible==false)
		{

			RaycastHit2D current = Physics2D.Raycast(transform.position, new Vector2(0, -1), 1000);
			RaycastHit2D left = Physics2D.Raycast(new Vector3(transform.position.x-50, transform.position.y, 0), new Vector2(0, -1), 1000);
			RaycastHit2D right = Physics2D.Raycast(new Vector3(transform.position.x+50, transform.position.y, 0), new Vector2(0, -1), 1000);
			if ((current.collider!=null&&current.collider.tag=="Safe")||(left.collider!=null&&left.collider.tag=="Safe")||(right.collider!=null&&right.collider.tag=="Safe"))
			{
				transform.position=new Vector3(transform.position.x+UnityEngine.Random.Range(50, 150), transform.position.y, 0);
			}
		}
	}

	void Move()
	{
		if (movingUp && transform.position.y < maxY)
		{
			transform.position=new Vector3(transform.position.x, transform.position.y+speed*Time.deltaTime*speedfactor, 0);
		}
		else if (movingUp && transform.position.y >= maxY)
		{
			movingUp=false;
		}
		else if (!movingUp && transform.position.y > minY)
		{
			transform.position=new Vector3(transform.position.x, transform.position.y-speed*Time.deltaTime*speedfactor, 0);
		}
		else if (!movingUp && transform.position.y <= minY)
		{
			movingUp = true;
		}
	}
}
