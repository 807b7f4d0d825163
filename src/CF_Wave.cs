/*
 * Bobs the object between two camera-relative heights and stretches its y scale between 0.85 and
 * 1.2, while the game runs or while it is stopped with the fish sprite hidden. Start overwrites
 * the static bounds and speed, which every CF_Wave instance shares.
 */
using UnityEngine;

public class CF_Wave : MonoBehaviour
{
	static float yMax = 254f;
	static float yMin = 228f;
	static float scaleMax = 1.2f;
	static float scaleMin = 0.85f;
	static float moveSpeed = 2.0f;
	static float scaleSpeed = 0.02f;
	bool up;
	bool big;

	// Use this for initialization
	void Start()
	{
		up = true;
		big = true;

		// With orthographicSize 100 and camera y 0 the band runs from 40 to 51.
		yMin = Camera.main.transform.position.y + Camera.main.orthographicSize * 2.0f * 0.2f;
		yMax = Camera.main.transform.position.y + Camera.main.orthographicSize * 2.0f * 0.255f;
		moveSpeed = GameObject.Find("buttons").GetComponent<CF_Variables>().cameraDependence / 300.0f;
	}
	
	// Update is called once per frame
	void Update()
	{
		// && binds tighter, so this reads (not running and fish hidden) or running.
		if(!IslandsManager.Instance.currentGame.isRunning && !GameObject.Find("fish").GetComponent<SpriteRenderer>().enabled
			|| IslandsManager.Instance.currentGame.isRunning) {
			if(gameObject.transform.position.y >= yMax) {
				up = false;
			} else if(gameObject.transform.position.y <= yMin) {
				up = true;
			}

			if(gameObject.transform.localScale.y <= scaleMin) {
				big = true;
			} 
			else if(gameObject.transform.localScale.y >= scaleMax) {
				big = false;
			}

			if(up) {
				transform.Translate(Vector3.up * moveSpeed * Time.deltaTime);
			}
			else {
				transform.Translate(Vector3.down * moveSpeed * Time.deltaTime);
			}

			if(big) {
				// At 0.02 per second, one sweep from 0.85 to 1.2 takes about 17.5 s.
				transform.localScale += new Vector3(0.0f, scaleSpeed * Time.deltaTime, 0.0f);
			}
			else {
				transform.localScale += new Vector3(0.0f, -scaleSpeed * Time.deltaTime, 0.0f);
			}
		}
	}
}
