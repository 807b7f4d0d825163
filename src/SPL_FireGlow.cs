/*
 * Each frame of a running game, feeds the glow sprite's material its position and size relative to
 * the Bounds collider, plus a flickering brightness value.
 */
using UnityEngine;

public class SPL_FireGlow : MonoBehaviour {

	public Transform Bounds;
	private SpriteRenderer mSpriteRenderer;
	private Vector2 mSize;
	private Vector2 mBoundsSize;
	private Vector4 mRectInBounds;

	private float time;

	void Start () {
		float aspect = Camera.main.aspect;
		float arMin = 0.5325444161334995f;
		aspect -= arMin;

		mSpriteRenderer = GetComponent<SpriteRenderer> ();
		mSize = Bounds.GetComponent<BoxCollider2D> ().bounds.size;
		mBoundsSize = mSpriteRenderer.sprite.bounds.size;
		mBoundsSize.x /= mSize.x;
		mBoundsSize.y /= mSize.y;
	}

	void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			Vector3 lPos = Bounds.InverseTransformPoint (transform.position);
			mRectInBounds.x = lPos.x / mSize.x;
			mRectInBounds.y = lPos.y / mSize.y + 1.0f;
			mRectInBounds.z = mBoundsSize.x * transform.lossyScale.x;
			mRectInBounds.w = mBoundsSize.y * transform.lossyScale.y;

			time += Time.deltaTime;
			mSpriteRenderer.material.SetVector ("_DepthTexRect", mRectInBounds);
			// Brightness stays between 0.8 and 1.0: sin gives -1..1, adding 1 gives 0..2, times
			// 0.1 gives 0..0.2, plus 0.8.
			mSpriteRenderer.material.SetFloat ("_sinTime", (Mathf.Sin (time * 20.0f) + 1.0f) * 0.1f + 0.8f);
		}
	}
}
