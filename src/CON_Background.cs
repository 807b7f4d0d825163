/*
 * Animates the background while the game runs. Every 5 to 9 seconds one of three waves is launched
 * from a screen side, and two overlays fade in and out. Each wave is placed at x ±650 with a
 * random y, rotated, and given the direction that CON_BgWave moves it along. Reset parks the waves
 * at x -1000, stops them and makes both overlays opaque white.
 */
using UnityEngine;

public class CON_Background : MonoBehaviour {
  public CON_BgWave wave1;
  public CON_BgWave wave2;
  public CON_BgWave wave3;
  public SpriteRenderer lightFlash;
  public SpriteRenderer waterSurface;
  private bool lightShowing;
  private bool surfaceShowing;
  /// <summary>
  /// Seconds until the next wave. The first one comes after 5 seconds.
  /// </summary>
  private float spawnWaveTimer = 5f;
  private float lightTimer = 2f;
  private float surfaceTimer = 2f;
	
	private void Update() {
    if (IslandsManager.Instance.currentGameObject.isRunning) {
      SpawnWave();
      HandleWater();
    }
  }
	
  private void SpawnWave () {
    if (spawnWaveTimer > 0f) spawnWaveTimer -= Time.deltaTime;
    else {
      // Integer Random.Range excludes 10, so the gap is a whole 5 to 9 seconds, and waveNumber is
      // 0, 1 or 2.
      spawnWaveTimer = Random.Range(5, 10);
      int waveNumber = Random.Range(0, 3);
      
      if (waveNumber == 0) {
        wave1.gameObject.SetActive(true);
        int dirValue = Random.Range(0, 2);
        
        if (dirValue == 0) {
          wave1.transform.position = new Vector3(-650f, Random.Range(-750, 750), 0);
          wave1.transform.localEulerAngles = new Vector3(0, 0, 0);
          wave1.direction = new Vector3(1f, 0, 0);
        } else {
          wave1.transform.position = new Vector3(650f, Random.Range(-750, 750), 0);
          wave1.transform.localEulerAngles = new Vector3(0, 0, 180);
          wave1.direction = new Vector3(-1f, 0, 0);
        }
        
        wave1.moving = true;
      } else if (waveNumber == 1) {
        wave2.gameObject.SetActive(true);
        // wave2 starts on the left or right edge in the lower or upper half and moves diagonally
        // toward the other half. For example, dirValue 0 starts low on the left and heads up and
        // to the right.
        int dirValue = Random.Range(0, 4);
        
        if (dirValue == 0) {
          wave2.transform.position = new Vector3(-650f, Random.Range(-900, 0), 0);
          wave2.transform.localEulerAngles = new Vector3(0, 0, 270);
          wave2.direction = new Vector3(1f, 1f, 0);
        } else if (dirValue == 1) {
          wave2.transform.position = new Vector3(-650f, Random.Range(0, 900), 0);
          wave2.transform.localEulerAngles = new Vector3(0, 0, 180);
          wave2.direction = new Vector3(1f, -1f, 0);
        } else if (dirValue == 2) {
          wave2.transform.position = new Vector3(650f, Random.Range(-900, 0), 0);
          wave2.transform.localEulerAngles = new Vector3(0, 0, 0);
          wave2.direction = new Vector3(-1f, 1f, 0);
        } else if (dirValue == 3) {
          wave2.transform.position = new Vector3(650f, Random.Range(0, 900), 0);
          wave2.transform.localEulerAngles = new Vector3(0, 0, 90);
          wave2.direction = new Vector3(-1f, -1f, 0);
        }
        
        wave2.moving = true;
      } else if (waveNumber == 2) {
        wave3.gameObject.SetActive(true);
        var dirValue = Random.Range(0, 2);
        
        if (dirValue == 0) {
          wave3.transform.position = new Vector3(-650f, Random.Range(-750, 750), 0);
          wave3.transform.localEulerAngles = new Vector3(0, 0, 0);
          wave3.direction = new Vector3(1f, 0, 0);
        } else {
          wave3.transform.position = new Vector3(650f, Random.Range(-750, 750), 0);
          wave3.transform.localEulerAngles = new Vector3(0, 0, 180);
          wave3.direction = new Vector3(-1f, 0, 0);
        }
        
        wave3.moving = true;
      }
    }
	}

  /// <summary>
  /// Each overlay's timer swings back and forth. The light timer falls from 2 to 0 and climbs back,
  /// with alpha lightTimer/4 running between 0.5 and 0. The surface timer swings between 1 and 2,
  /// with alpha surfaceTimer/2 running between 0.5 and 1. At each turn one frame only flips the
  /// flag.
  /// </summary>
  private void HandleWater() {
    if (lightTimer > 0f && !lightShowing) {
      lightTimer -= Time.deltaTime;
      lightFlash.color = new Color(1,1,1, lightTimer/4f);
    } else if (lightTimer <= 0f && !lightShowing) {
      lightShowing = true;
    } else if (lightTimer < 2f && lightShowing) {
      lightTimer += Time.deltaTime;
      lightFlash.color = new Color(1,1,1, lightTimer/4f);
    } else if (lightTimer >= 2f && lightShowing) {
      lightShowing = false;
    }

    if (surfaceTimer > 1f && !surfaceShowing) {
      surfaceTimer -= Time.deltaTime;
      waterSurface.color = new Color(1,1,1, surfaceTimer/2f);
    } else if (surfaceTimer <= 1f && !surfaceShowing) {
      surfaceShowing = true;
    } else if (surfaceTimer < 2f && surfaceShowing) {
      surfaceTimer += Time.deltaTime;
      waterSurface.color = new Color(1,1,1, surfaceTimer/2f);
    } else if (surfaceTimer >= 2f && surfaceShowing) {
      surfaceShowing = false;
    }
  }
  
  /// <summary>
  /// Timers and flags are left as they are, so the fades and the wave countdown carry on from where
  /// they were.
  /// </summary>
  public void Reset() {
    wave1.moving = false;
    wave1.transform.position = new Vector3(-1000, 0, 0);
    wave2.moving = false;
    wave2.transform.position = new Vector3(-1000, 0, 0);
    wave3.moving = false;
    wave3.transform.position = new Vector3(-1000, 0, 0);
    waterSurface.color = Color.white;
    lightFlash.color = Color.white;
  }
}
