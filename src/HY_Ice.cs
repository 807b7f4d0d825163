using UnityEngine;

/// <summary>
/// Particle effect that follows a position given by the caller, for a short burst.
/// </summary>
public class HY_Ice : MonoBehaviour {

	//particle
	public GameObject obj;
	private ParticleSystem pS;
	private float emitTime;
	private Vector2 pos;

	// Use this for initialization
	void Start () {
		pS = GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () {
		//czy minigra sie rozpoczela
		if(IslandsManager.Instance.currentGameObject.isRunning){
		emitTime -= Time.deltaTime;

			// The timer keeps going below zero. Stop is called on every frame after that, until
			// StartEmit sets the timer again.
			if(emitTime<=0)
			{
			GetComponent<ParticleSystem>().Stop();
			}
			//jesli particle siedzi osladza jego pozycje do creatora
			if(pS.isPlaying)
			{
				transform.position  = pos;
			}
		}
	}
	//jesli particle zaczal banglac ustawiamy liczniik na 0.2s
	internal void StartEmit()
	{
		// The burst lasts 0.2 s of running game time, because the countdown pauses while the
		// minigame is not running.
		emitTime = 0.2f;
	}

	//ustawiamy miejsce z ktorego bedzie pochodzily particle
	internal void SetPos (Vector2 newPos)
	{
		pos = newPos;
	}
}
