/*
 * Keeps the camera inside the level by clamping it to limits taken from a map bounds collider. At
 * level start it holds on the hole, pans to the ball and then reveals the aiming visuals. After
 * that it follows the ball unless GOLF_CameraMove is dragging the camera. It also loads its
 * background CompressedSprites on enable and unloads them on disable.
 */
using UnityEngine;

public class GOLF_CameraFollow : MonoBehaviour
{
	public float right;
	public float left;
	public float top;
	public float bottom;

	public Transform targetBall;
	public Transform targetHole;
	public BoxCollider2D mapBounds;
	public Camera cam;
	public GOLF_InputController controller;
	public GOLF_GameControll game;
	public GOLF_CameraMove move;

	public float startTime;

	private bool bothVisible;



	public CompressedSprite[] Backgrounds;



	void Start()
	{
		float camHeight = Camera.main.orthographicSize;
		// camWidth is half the view width, so each limit pulls the map edge in by half a view.
		// Example: size 540 on 1920x1080 gives half-width 960, and bounds x -2000..3000 become
		// left -1040, right 2040.
		float camWidth = camHeight * Screen.width / Screen.height;
		left = mapBounds.bounds.min.x + camWidth;
		right = mapBounds.bounds.max.x - camWidth;
		top = mapBounds.bounds.max.y - camHeight;
		bottom = mapBounds.bounds.min.y + camHeight;

		cam.transform.position = ClampToEdges(targetHole.position);

		// True when the clamped ball and camera positions are under 1 unit apart, meaning the hole
		// view already shows the ball, so the pan is skipped.
		bothVisible = CheckHole();
	}

	void Update()
	{
		if(!move.cameraMoving)
		{
			if(controller.levelStart)
			{
				if(!bothVisible)
				{
					// While startTime is above 1 the camera holds on the hole, counting down in
					// real seconds.
					if(startTime > 1f)
					{
						cam.transform.position = ClampToEdges(targetHole.transform.position);
						startTime -= Time.deltaTime;

						move.GetComponent<CanvasRenderer>().SetAlpha(0f);
					}
					else if(startTime > 0)
					{		
						Vector3 basePosition = ClampToEdges(targetBall.position);
						Vector3 holePosition = ClampToEdges(targetHole.position);
						// Вычисляем темп перемещения камеры, подстраиваемый под расстояние через расстояние
						float tempSpeed = Vector3.Distance(basePosition, holePosition) * 0.0015f;
						
						cam.transform.position = ClampToEdges(Utils.Interpolate(basePosition, holePosition, startTime, Utils.InterpolationFunction.SmoothStep));
						// startTime falls by deltaTime/tempSpeed per frame, so going from 1 to 0
						// takes tempSpeed seconds; a 2000-unit gap gives a 3 s pan.
						startTime -= Time.deltaTime/tempSpeed;

						move.GetComponent<CanvasRenderer>().SetAlpha(0f);
					}
					else
					{						
						// Ends the intro by showing the arrow, arrow head and putter and clearing
						// levelStart, so later frames follow the ball.
						game.arrow.GetComponent<SpriteRenderer>().enabled = true;
						game.arrowHead.GetComponent<SpriteRenderer>().enabled = true;
						game.putter.GetComponent<SpriteRenderer>().enabled = true;

						move.GetComponent<CanvasRenderer>().SetAlpha(1f);

						controller.levelStart = false;
						bothVisible = true;
					}
				}
				else
				{			
					game.arrow.GetComponent<SpriteRenderer>().enabled = true;
					game.arrowHead.GetComponent<SpriteRenderer>().enabled = true;
					game.putter.GetComponent<SpriteRenderer>().enabled = true;

					move.GetComponent<CanvasRenderer>().SetAlpha(1f);

					controller.levelStart = false;
					bothVisible = true;
				}
			}
			else
			{
				cam.transform.position = ClampToEdges(targetBall.position);
			}
		}
	}

	private Vector3 ClampToEdges(Vector3 position)
	{
		position.x = Mathf.Clamp(position.x, left, right);
		position.y = Mathf.Clamp(position.y, bottom, top);
		// Every returned position has z -10, whatever the input's z.
		position.z = -10;
		
		return position;
	}

	public bool CheckHole()
	{
		return Vector3.Distance(ClampToEdges(targetBall.position), ClampToEdges(Camera.main.transform.position)) < 1f;
	}

	public void OnEnable()
	{
		foreach(CompressedSprite sprite in Backgrounds)
		{
			sprite.LoadImage();
		}
	}

	public void OnDisable()
	{
		foreach(CompressedSprite sprite in Backgrounds)
		{
			sprite.UnloadImage(false);
		}
		// Runs after the sprites are unloaded so that assets no longer referenced can be freed.
		Resources.UnloadUnusedAssets();
	}
}
