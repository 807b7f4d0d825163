using UnityEngine;

public class UMAN_Collect : MonoBehaviour {

	/// <summary>
	/// Set from outside at spawn; cleared 2.5 s of running time later, and the timer is rearmed for
	/// the next spawn.
	/// </summary>
	public bool justSpawned;
	private float spawnedTimer = 2.5f;
	
	// Use this for initialization
	void Start () {		
	}
	
	// Update is called once per frame
	void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning)
		{
			HandleSpawning();
		}
	}
	
	void HandleSpawning()
	{
		if (justSpawned)
		{            
			if (spawnedTimer > 0)
			{
				spawnedTimer -= Time.deltaTime;
			}
			else
			{
				justSpawned = false;
				spawnedTimer = 2.5f;
			}
		}
	}
}
