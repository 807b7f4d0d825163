/*
 * Scrolls this renderer's texture sideways at the manager's bgSpeed while the game runs and begin
 * is false; otherwise the offset holds.
 */
using UnityEngine;

public class PM_Bg : MonoBehaviour
{
	PM_GameManager gameManager;
	float timeH;
	float timeV;
	Vector2 offset;

	void Start ()
	{
		gameManager = GameObject.Find ("game").GetComponent<PM_GameManager> ();
	}
	
	void Update ()
	{
		if (IslandsManager.Instance.currentGameObject.isRunning && !gameManager.begin)
		{
			timeH += Time.deltaTime;
			offset = new Vector2(timeH * gameManager.bgSpeed, 0);
		}

		GetComponent<Renderer> ().material.mainTextureOffset = offset;
	}
}
