/*
 * Floats the "points" child upward by speed world units every frame, not scaled by frame time, for
 * timer seconds. It then hides the object and resets timer to 0.8 so it can be shown again.
 */
using UnityEngine;

public class BUB2_PlusPoints : MonoBehaviour {
	private GameObject points;
	public float timer = 0.8f;
	private float speed = 7.5f;

	void Start(){
		points = transform.FindChild("points").gameObject;
	}

	// Update is called once per frame
	void Update () {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            MovePoints();
        }
	}

	private void MovePoints(){
		if(gameObject.activeSelf){
			if(timer > 0){
				timer -= Time.deltaTime;
				points.transform.position = new Vector3(points.transform.position.x,points.transform.position.y + speed);
			}else{
				timer = 0.8f;
				gameObject.SetActive(false);
			}
		}
	}
}
