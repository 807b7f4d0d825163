/*
 * Runs one pickup: it starts hidden, counts down a random time between minRespawnTime and
 * maxRespawnTime while hidden and the game runs, then reappears at a random point with a random
 * effect and parameter. After the director sees the player touch it, OnEaten hides it and restarts
 * the countdown. For Boost, Freeze and Attack the parameter is a duration in seconds; for Points
 * it is a score bonus.
 */
using UnityEngine;

public class CellPowerUp : MonoBehaviour
{
	public float minRespawnTime = 20;
	public float maxRespawnTime = 40;

	public CellDirector level;

	private SpriteRenderer renderer;
	private Collider2D collider;

	private float toNextRespawn;

	public enum PowerUpEffect
	{
		Boost,
		Freeze,
		Points,
		Attack,
		Count
	}

	public PowerUpEffect currentEffect { get; private set; }
	public float currentParam { get; private set; }
	
	/// <summary>
	/// Count has no entry, so the random pick over these four yields only real effects.
	/// </summary>
	private static readonly PowerUp[] powerUps = {
		new PowerUp(PowerUpEffect.Boost, 3.5f, 6.5f),
		new PowerUp(PowerUpEffect.Freeze, 4f, 7.5f),
		new PowerUp(PowerUpEffect.Points, 100f, 250f),
		new PowerUp(PowerUpEffect.Attack, 4f, 5.5f)
	};

	public struct PowerUp
	{
		public PowerUpEffect effect;
		public float minParam;
		public float maxParam;

		public PowerUp(PowerUpEffect effect, float minParam, float maxParam)
		{
			this.effect = effect;
			this.minParam = minParam;
			this.maxParam = maxParam;
		}

		public float RandomParam()
		{
			return Random.Range(minParam, maxParam);
		}
	}

	public void Awake()
	{
		renderer = GetComponent<SpriteRenderer>();
		collider = GetComponent<Collider2D>();
	}

	public void Start()
	{
		OnEaten();
	}

	public void Update()
	{
		if (!IslandsManager.Instance.currentGameObject.isRunning || IsVisible())
			return;

		toNextRespawn -= Time.deltaTime;
		if (toNextRespawn <= 0)
			Respawn();
	}

	/// <summary>
	/// Visibility is the renderer's enabled flag, not whether the camera sees it.
	/// </summary>
	public bool IsVisible()
	{
		return renderer.enabled;
	}

	public void Respawn()
	{
		// Shrinking by the sprite width keeps the pickup clear of the play area's edges.
		float area = level.gameAreaSize - GetComponent<SpriteRenderer>().bounds.size.x;
		transform.position = new Vector3(Random.Range(-area, area), Random.Range(-area, area));
		var info = powerUps[Random.Range(0, powerUps.Length)];
		currentEffect = info.effect;
		currentParam = info.RandomParam();
		SetEnabled(true);
	}

	private void SetEnabled(bool enabled)
	{
		renderer.enabled = enabled;
		collider.enabled = enabled;
		for (int i = 0; i < transform.childCount; i++)
			transform.GetChild(i).gameObject.SetActive(enabled);
	}

	public void OnEaten()
	{
		SetEnabled(false);
		toNextRespawn = Random.Range(minRespawnTime, maxRespawnTime);
		GetComponent<AudioSource>().Play();
	}

	private void RestartGame()
	{
		Start();
	}
}
