/*
 * Scrolls three texture offsets on the water material every frame and feeds the shader a timer
 * that loops every 20 seconds.
 */
using UnityEngine;

public class BRN_Water : MonoBehaviour
{
	// VARS INITIALIZATION
	protected MeshRenderer mRenderer;
	protected Renderer myRen;
	protected Material mat;
	private Vector2 offset;
	public float speedX;
	public float speedY;
	private float time;
	
	// INIT METHOD
	void Start()
	{
		myRen = GetComponent<Renderer>();
		mat = myRen.materials[0];
		mRenderer = GetComponent<MeshRenderer>();
		offset = new Vector2();
		offset = Vector2.zero;
		time = 0f;
	}
	
	// UPDATE METHOD
	void Update()
	{
		offset = mRenderer.material.GetTextureOffset ("_MainTex");
		// Adding the ceiling of the absolute value keeps the sum non-negative before % 1, so the
		// offset stays in 0 to 1 for negative speeds too; -0.3 becomes 0.7 plus the step.
		offset.x = (offset.x + Mathf.Ceil (Mathf.Abs (offset.x)) + speedX * Time.deltaTime) % 1f;
		offset.y = (offset.y + Mathf.Ceil (Mathf.Abs (offset.y)) + speedY * Time.deltaTime) % 1f;
		mRenderer.material.SetTextureOffset ("_MainTex", offset);
		
		offset = mRenderer.material.GetTextureOffset("_CausticTex");
		offset.x = (offset.x + Mathf.Ceil (Mathf.Abs (offset.x)) + speedX * Time.deltaTime) % 1f;
		offset.y = (offset.y + Mathf.Ceil (Mathf.Abs (offset.y)) + speedY * Time.deltaTime) % 1f;
		mRenderer.material.SetTextureOffset("_CausticTex", offset);
		
		offset = mRenderer.material.GetTextureOffset("_NoiseTex");
		offset.x = (offset.x + Mathf.Ceil (Mathf.Abs (offset.x)) + speedX * Time.deltaTime) % 1f;
		offset.y = (offset.y + Mathf.Ceil (Mathf.Abs (offset.y)) + speedY * Time.deltaTime) % 1f;
		mRenderer.material.SetTextureOffset("_NoiseTex", offset);
		
		time += Time.deltaTime;
		// The clamp and reset wrap time back to 0 just after 20 seconds.
		time = Mathf.Clamp (time, 0f, 20.1f);
		if (time > 20f) {
			time = 0f;
		}
		mRenderer.material.SetFloat("timeScrolling", time);
	}
}
