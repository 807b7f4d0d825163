/*
 * Lets the player drag the camera while the ball is stopped and no shot has started, then glides
 * the camera back to the ball. EnableMove records the touch anchor. Each Update copies the current
 * level's clamp limits from the matching GOLF_CameraFollow in cams and moves the camera by 0.4
 * times the world offset from that anchor. DisableMove starts a SmoothStep return whose length
 * grows with distance, after which moving ends and the camera snaps onto the ball.
 */
using UnityEngine;
using System.Collections.Generic;

public class GOLF_CameraMove : MonoBehaviour
{
	public bool cameraMoving;
	private float right;
	private float left;
	private float top;
	private float bottom;
	public GOLF_BallController ball;
	public GOLF_InputController controller;
	public Vector3 moveDirection;
	public GOLF_GameControll game;
	public List<GOLF_CameraFollow> cams;

	private Vector3 currentCamPos;
	private Vector3 position;
	private Vector3 mOuseTouchPos;
	private bool stopMoving;
	private float moveTime;
	private float stopTimer = 1;
	internal Vector3 mBallOffset;

	void Start()
	{
		
	}

	void Update()
	{
		GetCurrentLevelBounds();

		if(cameraMoving && !stopMoving)
		{
			if(Input.GetMouseButton(0))
			{
				if(ball.stopped && !controller.shootStarted)
				{
					Vector3 position = Input.mousePosition;
					// Перевод координат экрана в мировые
					Vector3 v3 = Camera.main.ScreenToWorldPoint(position) - Camera.main.ScreenToWorldPoint(mOuseTouchPos);
					// The offset is measured from the fixed anchor, not the last frame, so the
					// camera keeps drifting as long as the finger is held away from where it
					// touched down.
					this.position = ClampToEdges(Camera.main.transform.position + v3 * 0.4f);
					Camera.main.transform.position = this.position;
				}
				// Recorded every held frame so DisableMove and the return glide start from the
				// last dragged position.
				currentCamPos = Camera.main.transform.position;
			}
		}
		else if(cameraMoving && stopMoving)
		{
			if(stopTimer < moveTime)
			{
				// stopTimer/moveTime rises from 0 to 1 as the glide proceeds.
				position = ClampToEdges(Utils.Interpolate(currentCamPos, new Vector3(ball.transform.position.x, ball.transform.position.y, -10), stopTimer/moveTime, Utils.InterpolationFunction.SmoothStep));
				Camera.main.transform.position = position;
				stopTimer += Time.deltaTime;
			}
			else
			{
				// The final snap uses the ball position without clamping.
				Camera.main.transform.position = new Vector3(ball.transform.position.x, ball.transform.position.y, -10);
				stopMoving = false;
				cameraMoving = false;
				moveDirection = Vector2.zero;
			}
		}
	}

	private Vector3 ClampToEdges(Vector3 position)
	{
		position.x = Mathf.Clamp(position.x, left, right);
		position.y = Mathf.Clamp(position.y, bottom, top);
		position.z = -10;
		
		return position;
	}

	public void EnableMove()
	{
		stopMoving = false;
		cameraMoving = true;
		mOuseTouchPos = Input.mousePosition;
		stopTimer = 1;
	}
	
	public void DisableMove()
	{
		Vector3 targetPosition = ClampToEdges(new Vector3(ball.transform.position.x, ball.transform.position.y, -10));
		// The return lasts distance × 0.001 seconds, limited to 0.3–1.2 s: 500 units gives 0.5 s,
		// 100 gives 0.3 s and 2000 gives 1.2 s.
		moveTime = Mathf.Max(Mathf.Min(Vector3.Distance(targetPosition, currentCamPos) * 0.001f, 1.2f), 0.3f);
		
		stopTimer = 0;
		stopMoving = true;
	}

	private void GetCurrentLevelBounds()
	{
		// currentLevel is 1-based into cams; a level above levels.Count keeps the previous limits.
		if(game.currentLevel <= game.levels.Count)
		{
			right = cams[game.currentLevel - 1].right;
			left = cams[game.currentLevel - 1].left;
			top = cams[game.currentLevel - 1].top;
			bottom = cams[game.currentLevel - 1].bottom;
		}
	}
}
