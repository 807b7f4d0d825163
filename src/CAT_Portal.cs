/*
 * Runs a one-way teleport. An entry portal is placed at a random height, 3000 to 5999 units along
 * x. While the entry is still ahead of the frog, the code waits for the newest column to lie more
 * than 1500 units past it, then fixes the exit portal to that column and clears one nearby enemy.
 * When the exit falls 1000 units behind the frog, both portals' emitters stop and a new entry is
 * spawned further on. Teleport moves the frog and camera to the exit and awards points, and
 * OnPause, OnResume and Reset freeze, restart and reseed the animations and particles.
 */
using System.Collections.Generic;

using UnityEngine;

public class CAT_Portal : MonoBehaviour {
  public CAT_Frog frog;
  
  public GameObject exitPortal;
  public CAT_Column exitColumn;
  public CAT_ColumnSpawner columnSpawner;
  public CAT_EnemySpawner enemySpawner;
  private SpriteRenderer _renderer;
  private ParticleSystem particles;
  private ParticleSystem exitParticles;

  private Animator _animator;
  private Animator _exitAnimator;
	private void Awake () {
    _renderer = GetComponent<SpriteRenderer>();
    _animator = GetComponent<Animator>();
    _exitAnimator = exitPortal.GetComponent<Animator>();
    particles = transform.FindChild("particle").GetComponent<ParticleSystem>();
    exitParticles = exitPortal.transform.FindChild("particle").GetComponent<ParticleSystem>();
    
    // Integer Random.Range excludes its upper bound, so the first entry lands at x 3000 to 5999.
    SpawnPortal(Random.Range(3000, 6000));
	}
	
	private void Update () {
    if (IslandsManager.Instance.currentGameObject.isRunning) {
      HandlePortal();
    } else if (!IslandsManager.Instance.currentGameObject.isGameStarted && _renderer.enabled) {
      _animator.speed = 1f;
      var em = particles.emission;
      em.enabled = true;
    }
	}

  private void SpawnPortal(float x) {
    // Height is uniform between 100 and 400. Spawning always turns the renderer and emitter back
    // on after Reset or a retire turned them off.
    float y = Random.Range(100f, 400f);
    _renderer.enabled = true;
    transform.position = new Vector3(x, y, 0);
    var em = particles.emission;
    em.enabled = true;
  }
  
  private void HandlePortal() {
    // First stage: the entry is visible and the exit is not yet placed.
    if (_renderer.enabled && !exitPortal.activeSelf) {
      if (transform.position.x > frog.transform.position.x) {
        // The exit is placed only once the newest column lies more than 1500 units past the entry.
        if (columnSpawner.currentColumns[columnSpawner.currentColumns.Count - 1].transform.position.x > transform.position.x + 1500f) {
          exitColumn = columnSpawner.currentColumns[columnSpawner.currentColumns.Count - 1].GetComponent<CAT_Column>();
          // A moving column is stopped and set at minX + 5 and its starting height, so the exit
          // stays put.
          if (exitColumn.moving) {
            exitColumn.moving = false;
            exitColumn.transform.position = new Vector3(exitColumn.minX + 5f, exitColumn.startY);
          }
          // Parenting the exit to the column makes it follow that column.
          exitPortal.transform.parent = exitColumn.transform;
          // The exit sits 200 units left of the column and 300 units above it.
          exitPortal.transform.position = new Vector3(exitColumn.transform.position.x - 200f, exitColumn.transform.position.y + 300f);
          var em = exitParticles.emission;
          em.enabled = true;
          
          exitPortal.SetActive(true);
          // Only the first enemy within 300 units either side of the exit is removed. The break
          // right after Remove also ends the loop over the list it just changed.
          foreach(GameObject enemy in enemySpawner.currentEnemys) {
            if (enemy.transform.position.x > exitPortal.transform.position.x - 300 && enemy.transform.position.x < exitPortal.transform.position.x + 300) {
              enemy.SetActive(false);
              enemySpawner.currentEnemys.Remove(enemy);
              break;
            }
          }
          
        }
      }
    }
    // Second stage: the exit is placed, and once it is more than 1000 units behind the frog both
    // portals are retired.
    if (_renderer.enabled && exitPortal.activeSelf) {
      if (exitPortal.transform.position.x < frog.transform.position.x - 1000f) {
        exitColumn = null;
        exitPortal.SetActive(false);
        exitPortal.transform.parent = frog.game.transform;
        var em = exitParticles.emission;
        em.enabled = false;
        var em2 = particles.emission;
        em2.enabled = false;
        
        // The next entry goes 3000 to 5999 units beyond the old exit's x.
        SpawnPortal(Random.Range(3000, 6000) + exitPortal.transform.position.x);
      }
    }
  }
  
  /// <summary>
  /// Puts the camera 250 units right of the frog at z -10, sets a fixed velocity of (800, -5), adds
  /// twice pointsForColumn to the score, and detaches the exit from its column.
  /// </summary>
  public void Teleport() {
    frog.transform.position = exitPortal.transform.position;
    Camera.main.transform.position = new Vector3(frog.transform.position.x + 250, 0, -10);
    frog.Rigid.velocity = new Vector3(800, -5);
    IslandsManager.Instance.currentGameObject.ChangeScore(frog.pointsForColumn * 2);
    exitPortal.transform.parent = frog.game.transform;
    
    frog.game.portalSound.Play();
  }

  /// <summary>
  /// Freezes both animators and stops both emitters. OnResume reverses each of these four settings.
  /// </summary>
  public void OnPause() {
    _exitAnimator.speed = 0f;
    _animator.speed = 0f;
    
    var em2 = particles.emission;
    em2.enabled = false;
    var em = exitParticles.emission;
    em.enabled = false;
  }

  public void OnResume() {
    _exitAnimator.speed = 1f;
    _animator.speed = 1f;
    
    var em = particles.emission;
    em.enabled = true;
    var em2 = exitParticles.emission;
    em2.enabled = true;
  }
  
  /// <summary>
  /// Clears the entry's existing particles, hides both portals and spawns a fresh entry at 3000 to
  /// 5999.
  /// </summary>
  public void Reset() {
    particles.GetComponent<ParticleSystem>().Clear();
    var em = particles.emission;
    em.enabled = false;
    var em2 = exitParticles.emission;
    em2.enabled = false;
    _renderer.enabled = false;
    exitColumn = null;
    exitPortal.SetActive(false);
    SpawnPortal(Random.Range(3000, 6000));
  }
}
