/*
 * Jitters the object vertically from its first frame. destroySkeleton plays its sound and stops
 * the jitter after 0.2 s, after which every CF_SharkDestruction child gets destroy set once; the
 * object is removed after 2 s.
 */
using UnityEngine;
using System.Collections.Generic;

public class CF_Skeleton : MonoBehaviour
{
	float yAmplitude;
	bool shake;
	bool start;
	List<GameObject> children;
	
	void Start()
	{
		yAmplitude = 5.0f;
		start = true;
		shake = true;
		children = new List<GameObject>();

		foreach(Transform child in transform) {
			children.Add(child.gameObject);
		}
		
	}
	
	// Update is called once per frame
	void Update()
	{
		if(shake) {
			if(yAmplitude > 0.0f) {
				// Alternates -5 and +5 each frame, so the object moves down 5 and back, flickering
				// between two heights.
				yAmplitude = -5;
			}
			else {
				yAmplitude = 5.0f;
			}
			transform.position = new Vector3(transform.position.x, transform.position.y + yAmplitude, transform.position.z);
		}
		else if(start) {
			// start ensures the parts are flagged only once.
			DestroyBones();
			start = false;
		}
	}

	public void destroySkeleton() {
		Invoke("SetShake", 0.2f);
		Invoke("destroySelf", 2.0f);
		GetComponent<AudioSource>().Play();
	}

	void destroySelf() {
		Destroy(this.gameObject);
	}

	void SetShake() {
		shake = false;
	}

	void DestroyBones() {
		foreach(var part in GetComponentsInChildren<CF_SharkDestruction>()) {
			part.destroy = true;
		}
	}
}
