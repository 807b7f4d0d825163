using UnityEngine;

public class MMM_Finger : MonoBehaviour {

	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

	void OnCollisionEnter2D(Collision2D coll)
	{
		// Every contact that begins with a "Deadly" object costs 100 points; staying in contact
		// does not cost more.
		if(coll.gameObject.tag == "Deadly")
		{
			IslandsManager.Instance.currentGameObject.ChangeScore(-100);
		}
	}
}
