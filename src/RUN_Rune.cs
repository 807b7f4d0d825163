/*
 * Places a collectible rune on one of nine tiles. Its reward drops from 100 to 50 points over two
 * seconds since the last pickup, while its color eases to white over the same time. Collect scores
 * the pickup, zeroes the timer and moves the rune.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public class RUN_Rune : MonoBehaviour 
{
	public RUN_GameController game;
	public RUN_Viking viking;
	public float points = 50.0f;
	public float timeSinceLastCollected = 0.0f;
	public Color currentColor;
	
	SpriteRenderer symbol;
	ParticleSystem runeParticles;
	void Start () 
	{
		symbol = transform.FindChild("symbol").GetComponent<SpriteRenderer>();
		runeParticles = transform.FindChild("runeParticles").GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(IslandsManager.Instance.currentGameObject.isRunning)
		{
			CalculateTime();
		}
	}

	public void Collect()
	{
		GivePoints();
		timeSinceLastCollected = 0.0f;
		ChangeLocation();
	}

	public void ChangeLocation()
	{
		// Rerolls random tiles 0–8 until one is at least 130 units away and is not the viking's
		// target tile.
		int tileIndex = Random.Range(0,9);
		float distance = Vector2.Distance(game.tiles[tileIndex], transform.position);
		while(game.tiles[tileIndex] == transform.position || distance < 130.0f || game.tiles[tileIndex] == viking.targetPos)
		{
			tileIndex = Random.Range(0,9);
			distance = Vector2.Distance(game.tiles[tileIndex], transform.position);
		}
		transform.position = game.tiles[tileIndex];
	}

	void GivePoints()
	{
		// Reads the timer before Collect zeroes it. Lerp clamps, so 1 s gives 75 points and
		// anything past 2 s gives 50.
		points = Mathf.Lerp(100.0f, 50.0f, timeSinceLastCollected/2.0f);
		int scorePoints = Mathf.RoundToInt(points);
		game.SpawnPoints(scorePoints, currentColor, transform.position);
		IslandsManager.Instance.currentGameObject.ChangeScore(scorePoints);
	}

	void CalculateTime()
	{
		timeSinceLastCollected += Time.deltaTime;
		// After 2 s the color stops updating and stays white.
		if(timeSinceLastCollected < 2.0f)
		{
			currentColor = new Color(Mathf.Lerp(0.0f, 1.0f, timeSinceLastCollected/2.0f), 
		                         Mathf.Lerp(0.85f, 1.0f, timeSinceLastCollected/2.0f), 
		                         1.0f, 1.0f);
			symbol.color = currentColor;
			runeParticles.startColor = currentColor;
		}
	}

	public void Reset()
	{
		ChangeLocation();
		timeSinceLastCollected = 0.0f;
		currentColor = new Color(0.0f, 218.0f, 255.0f, 255.0f);
		symbol.color = currentColor;
		runeParticles.startColor = currentColor;
		runeParticles.Clear();
	}
}
