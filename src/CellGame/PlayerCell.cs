/*
 * Moves the player's cell at constant speed toward the tracked touch, switches looping sounds by
 * position and centres the camera on it each Update. Initialize must run before Update and
 * OnLevelUp, since it fetches the collider and resets position, level and touch state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace CellGame
{
	public class PlayerCell : Cell
	{
		public float previousLevel;

		private Vector2 touchPosition;
		/// <summary>
		/// -1 means no finger is tracked.
		/// </summary>
		private int touchId = -1;

		private int levelMask;

		public PlayerCell()
		{
		}

		public void Initialize()
		{
			levelMask = LayerMask.GetMask("Level");

			touchId = -1;
			difficulty = IslandsManager.Instance.currentGameObject.GetDifficulty();
			level = 0;
			previousLevel = 0;
			position = Vector3.zero;
			direction = Vector3.up;
			alive = true;
			collider = assignedGameObject.GetComponent<CircleCollider2D>();
			assignedGameObject.transform.up = direction;
		}

		public void OnLevelUp(CellDirector parent)
		{
			var x = GetScale(parent);
			// The scale tweens over 0.5 s, so localScale still holds in-between values right after
			// this call.
			assignedGameObject.transform.DOScale(new Vector3(x, x, 1), 0.5f);
			GameObject.Find("green").GetComponent<AudioSource>().Play();
			Setup(parent);
			SetupGameObjectLayers();
		}

		public void ResetTouch()
		{
			touchId = -1;
		}

		/// <summary>
		/// Only one finger steers: a touch is claimed when it begins while none is tracked, unless
		/// the pointer is over UI with a selected Button; that finger updates the target until it
		/// ends or is cancelled.
		/// </summary>
		private void HandleTouch(Touch t, CellDirector parent)
		{
			var ev = EventSystem.current;
			var cam = parent.camera;
			if (touchId == t.fingerId)
			{
				if (t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended)
				{
					touchId = -1;
				}
				else
				{
					touchPosition = cam.ScreenToWorldPoint(t.position);
				}
			}
			else
			{
				if (t.phase == TouchPhase.Began && touchId == -1)
				{
					if (!ev.IsPointerOverGameObject() || ev.currentSelectedGameObject == null || ev.currentSelectedGameObject.GetComponent<Button>() == null)
					{
						touchId = t.fingerId;
						touchPosition = cam.ScreenToWorldPoint(t.position);
					}
				}
			}
		}

		public override void Update(float dt, CellDirector parent)
		{
			for (int i = 0; i < Input.touchCount; ++i)
			{
				HandleTouch(Input.GetTouch(i), parent);
			}
		
			// Without a tracked touch the cell keeps its last heading and keeps moving.
			if (touchId != -1)
			{
				Vector3 tp = touchPosition;
				direction = (tp - position).normalized;
				assignedGameObject.transform.up = direction;
			}

			position = position + direction * speed * dt;

			LimitPosition(parent.gameAreaSize);

			// When either coordinate's magnitude equals calculatedArea, slot 5 plays and slot 3
			// stops; otherwise slot 3 is kept playing.
			if (Mathf.Abs(position.x) == calculatedArea || Mathf.Abs(position.y) == calculatedArea)
			{
				if (!parent.SoundSlots[5].isPlaying)
				{
					parent.SoundSlots[5].Play();
					parent.SoundSlots[3].Stop();
				}
				
			}
			else
			{
				if (!parent.SoundSlots[3].isPlaying)
					parent.SoundSlots[3].Play();
			}

			Vector3 cameraPos = parent.camera.transform.position;
			cameraPos.x = position.x;
			cameraPos.y = position.y;
			parent.camera.transform.position = cameraPos;
		}

	}
}
