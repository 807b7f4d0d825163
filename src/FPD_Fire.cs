/*
 * Fire whose scale is its intensity; Start records the first scale as the base size. While the
 * fireman overlaps it, each physics step shrinks the fire by fireHpFallAmount per second and adds
 * 1 to the score, until the scale reaches 0.1. When he leaves, or the component is re-enabled, it
 * regrows by regen per second up to the base size plus maxiumSizeOffest.
 */
using UnityEngine;

public class FPD_Fire : MonoBehaviour
{
	private bool onAnim = false;
	public bool spread = true;
	public bool regenerate = true;
	public float scale;

  //CONTROLA A INTENSIDADE DO INCENDIO
	private float maxScale;
	public float fireHpFallAmount = 1.5f;
	public float regen = 0.4f;
	public float maxiumSizeOffest = 15f;
  // Use this for initialization
  void Start ()
	{
		scale = this.gameObject.transform.localScale.x;
		maxScale = this.gameObject.transform.localScale.x;
	}
	void OnEnable()
	{
		regenerate = true;
	}
	void FixedUpdate ()
	{
		if (IslandsManager.Instance.currentGameObject.isRunning)
		{
			if (onAnim)
			{
				scale -= Time.deltaTime * fireHpFallAmount;
				this.gameObject.transform.localScale = new Vector3 (scale, scale, scale);
				IslandsManager.Instance.currentGameObject.ChangeScore (1);
				// Shrinking stops here, but regenerate stays false until the fireman exits.
				if (scale <= 0.1f)
					onAnim = false;
			}
			if (regenerate)
			{
				Regenerate ();
			}
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.gameObject.name == "fireman")
		{
			onAnim = true;
			regenerate = false;
		}
	}

	void OnTriggerExit2D(Collider2D other)
	{
		if (other.gameObject.name == "fireman")
		{
			onAnim = false;
			regenerate = true;
		}
	}

	void Regenerate ()
	{
		// With a base scale of 1 and the defaults, the cap is 16, reached after about 37.5 seconds
		// of growth at 0.4 per second.
		if (scale <= maxScale + maxiumSizeOffest) {
			scale += Time.deltaTime * regen;
			this.gameObject.transform.localScale = new Vector3 (scale, scale, scale);
		}
		// The last step can overshoot the cap, so this clamps the stored scale.
		if (scale > maxScale + maxiumSizeOffest)
			scale = maxScale + maxiumSizeOffest;
	}
}
