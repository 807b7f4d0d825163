using System;
using UnityEngine;

namespace TowerBuilder
{
	public class Block : MonoBehaviour
	{
		/// <summary>
		/// The on collison enter receivers
		/// </summary>
		public System.Action<Block> OnCollisonEnter;

		/// <summary>
		/// The dragging state.
		/// 0 ... nothing is dragging
		/// 1 ... is dragging
		/// 2 ... has been released
		/// </summary>
		private int mDraggingState = 0;

		/// <summary>
		/// The grasper of the block
		/// </summary>
		public Grasper Grasper;

		/// <summary>
		/// The game manager which keeps track of all blocks
		/// </summary>
		public GameManager Manager;


		/// <summary>
		/// The box collider of the block
		/// </summary>
		private BoxCollider2D mCollider;

		/// <summary>
		/// The offset to the mouse during dragging
		/// </summary>
		private Vector3 mMoveOffset;

		/// <summary>
		/// The offset to the mouse during dragging
		/// </summary>
		private Vector3 mRealMoveOffset;

		/// <summary>
		/// Was any collision detected
		/// </summary>
		private bool mCollision;

		/// <summary>
		/// The collision color of the block
		/// </summary>
		private Color mCollisionColor = new Color (235.0F / 255, 75.0F / 255, 75.0F / 255, 200.0F / 255);

		// Use this for initialization
		void Start ()
		{
			mCollider = GetComponent<BoxCollider2D> ();
		}

		/// <summary>
		/// The initial click position of this block
		/// </summary>
		private Vector3 mClickPosition;

		/// <summary>
		/// The previous distance which is only used in Update()
		/// </summary>
		private float mPrevDistance = float.MinValue;
		private int mFingerId = -1;

		// Update is called once per frame
		void Update ()
		{
			if (mDraggingState == 1) {
				if (IslandsManager.Instance.currentGameObject.isRunning) {
					Touch touch = new Touch ();
					int fingerCount = 0;

					// Looks for the touch with the stored finger id. If none matches, the last
					// touch checked is used. Input.GetTouch(0) needs at least one touch.
					do {
						touch = Input.GetTouch (fingerCount++);
					} while (fingerCount < Input.touchCount && touch.fingerId != mFingerId);


					Vector3 pos = Camera.main.ScreenToWorldPoint (touch.position);


					// The blend is the drag distance over 150, and it is never allowed to shrink,
					// so the grab offset moves steadily from where it was grabbed toward the
					// preset offset and never back.
					float distance = Mathf.Max (Vector3.Distance (pos, mClickPosition) / 150, mPrevDistance);
					Vector3 newOffset = Vector3.Lerp (mRealMoveOffset, mMoveOffset, distance);

					if (touch.position.x > Screen.width * 0.5F) {
						float cameraRight = Camera.main.ViewportToWorldPoint (Vector3.right).x - pos.x;
						float factor = cameraRight / 100;

						// On the right half the x offset fades out as the finger nears the
						// screen's right edge, reaching 0 at the edge and full strength at 100
						// units away.
						newOffset.x = Mathf.Lerp (0, newOffset.x, factor);
	
					} else {
						// On the left half the block is pushed right so that its position never
						// goes past the left screen edge.
						float negOffset = Camera.main.ViewportToWorldPoint (Vector3.zero).x - (newOffset.x + pos.x);
						newOffset.x += Mathf.Max (negOffset, 0); 
					}


					float bottom = pos.y - Camera.main.ViewportToWorldPoint (Vector3.zero).y;
					float factorY = (bottom) / 100;
					// The upward offset fades near the bottom edge in the same way, scaled over
					// 100 units.
					newOffset.y = Mathf.Lerp (0, newOffset.y, factorY);


					transform.position = newOffset + pos;
					mPrevDistance = distance;

					if (Input.GetMouseButtonDown (1)) {
						Grasper.RotateCurrentBlock ();
					} else if (Input.GetMouseButtonUp (0)) {
						PointerUp ();
					}
				} else {
					mFingerId = -1;
					mCollider.isTrigger = false;
					GetComponent<SpriteRenderer> ().color = Color.white;
					mCollider.size += Vector2.one * 20;
					mDraggingState = 0;
					Grasper.SpawnBlock (this);
				}
			}
		}

		public void PointerDown ()
		{
			if (IslandsManager.Instance.currentGameObject.isRunning) {
				if (mDraggingState == 0) {

					// With no touches, mFingerId stays -1 and dragging does not start, so
					// mouse-only input cannot pick up a block.
					if (Input.touchCount > 0) {
						mFingerId = Input.GetTouch (0).fingerId;
					}

					if (mFingerId != -1) {
						Grasper.ReleaseBlock ();
						mDraggingState = 1;
						mCollision = false;
						mClickPosition = Camera.main.ScreenToWorldPoint (Input.mousePosition);
						mRealMoveOffset = transform.position - mClickPosition;
						// This preset places the block up and to the left of the finger, 70 units
						// clear of it, so it stays visible.
						mMoveOffset = new Vector3 (-mCollider.size.x - 70, 0.5F * mCollider.size.y + 70, 1);
						mPrevDistance = float.MinValue;
					
						GetComponent<Rigidbody2D> ().isKinematic = true;
					
						// While dragging, the block becomes a trigger and shrinks by 20 units, so
						// touching neighbours is reported as overlap but does not push them.
						// PointerUp restores both.
						mCollider.isTrigger = true;	
						mCollider.size -= Vector2.one * 20;	
					}
				}
			}


		}

		void OnMouseDown ()
		{
			PointerDown ();
		}

		/// <summary>
		/// Raises the mouse up event.
		/// </summary>
		public void PointerUp ()
		{
			if (mDraggingState == 1) {

				mFingerId = -1;
				mCollider.isTrigger = false;
				GetComponent<SpriteRenderer> ().color = Color.white;
				mCollider.size += Vector2.one * 20;
				// A drop only counts if it overlaps nothing. Otherwise the block goes back to the
				// grasper in state 0.
				if (!mCollision) {
					mDraggingState = 2;
					GetComponent<Rigidbody2D> ().isKinematic = false;
					Grasper.SpawnBlock (null);
					Manager.AddBlock (this);
					gameObject.layer = LayerMask.NameToLayer ("Default");
				} else {
					mDraggingState = 0;
					Grasper.SpawnBlock (this);
				}
			}
		}

		void OnTriggerEnter2D (Collider2D other)
		{
			if (mDraggingState == 1) {
				mCollision = true;
				GetComponent<SpriteRenderer> ().color = mCollisionColor;
			}
		}

		void OnTriggerStay2D (Collider2D other)
		{
			if (mDraggingState == 1 && other.gameObject) {
				mCollision = true;
				GetComponent<SpriteRenderer> ().color = mCollisionColor;
			}
		}

		void OnTriggerExit2D (Collider2D other)
		{
			if (mDraggingState == 1) {
				mCollision = false;
				GetComponent<SpriteRenderer> ().color = Color.white;
			}
		}

		void OnCollisionEnter2D (Collision2D collision)
		{
			if (OnCollisonEnter != null) {
				Block block = collision.gameObject.GetComponent<Block> ();
				OnCollisonEnter (block);
			}
		}
	}
}
