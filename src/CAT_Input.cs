/*
 * Turns touch input into a slingshot jump for the frog. While the game runs and the frog stands,
 * one tracked finger's drag is turned into a launch force, shown as an arc of pooled points, and
 * applied as an impulse when the finger lifts. Update decides each frame whether to start the
 * game, follow the drag through TouchManager, or hide the arc once the frog leaves the ground or
 * the game pauses. TouchManager and Jump share fingerID, touching and fingerStartPos, and both
 * derive their target the same way from the anchor captured at the start of the drag.
 */
using System.Collections.Generic;

using UnityEngine;

public class CAT_Input : MonoBehaviour {
  public ObjectsPool pathPointPool;
  public CAT_GameController game;
  public CAT_CameraFollow cameraFollow;
  public CAT_Frog frog;
  public Transform pathParent;
  
  /// <summary>
  /// Points spawned from pathPointPool for the preview arc. SetTrajectoryPoints indexes entries 0
  /// to numOfPoints - 1, so the list must already hold numOfPoints entries when it is called.
  /// </summary>
  private List<GameObject> trajectoryPoints;
  private int numOfPoints = 15;
  private bool visiblePath;
  /// <summary>
  /// -1 means no finger is tracked; any other value is the fingerId whose touches drive the current
  /// drag.
  /// </summary>
  private int fingerID = -1;
  private bool touching;
  /// <summary>
  /// World position where the tracked finger first touched. Each drag is measured from this anchor.
  /// </summary>
  private Vector3 fingerStartPos;
  /// <summary>
  /// Multiplier that CalculateForce applies to the from-to offset.
  /// </summary>
  private float power = 1.5f;

  private void Start() {
    IslandsManager.Instance.currentGameObject.InitInputModule();
    trajectoryPoints = new List<GameObject>();
  }
	
	private void Update() {
	  // On pause the arc is hidden and the drag state is dropped, so the next touch after resuming
	  // captures a fresh anchor.
	  if (IslandsManager.Instance.currentGameObject.isGamePaused) {
      if (visiblePath) {
        foreach(GameObject point in trajectoryPoints) {
          point.SetActive(false);
        }
        trajectoryPoints.Clear();
        visiblePath = false;
      
        fingerID = -1;
        touching = false;
      }
    }
	  
    if (IslandsManager.Instance.currentGameObject.isRunning) {
      // TouchManager runs only while the frog is grounded and alive, so no aim is possible in
      // mid-air.
      if (IslandsManager.Instance.currentGameObject.Input.touchCount > 0 && frog.grounded && !frog.dead) TouchManager();
      
      // Once the frog is airborne the arc is hidden by deactivating each point and emptying the
      // list.
      if (!frog.grounded && visiblePath) {
        foreach(GameObject point in trajectoryPoints) {
          point.SetActive(false);
        }
        trajectoryPoints.Clear();
        visiblePath = false;
      }
    }
    else {
      // Before a run starts, a touch that is not over the pause button goes to TouchStart.
      if (IslandsManager.Instance.currentGameObject.CanStartGame() && IslandsManager.Instance.currentGameObject.Input.touchCount > 0 && !IslandsManager.Instance.currentGameObject.IsOverPauseButton()) {
        TouchStart();
      }
    }
	}

  private void TouchManager() {
    var last = IslandsManager.Instance.currentGameObject.Input.GetLastTouch();

    // The first touch of a drag locks fingerID. Later frames look that finger up, so a second
    // finger cannot take over the aim.
    if (fingerID == -1) fingerID = last.fingerId;
    else last = IslandsManager.Instance.currentGameObject.Input.GetFingerTouch(fingerID);

    // While the tracked finger is down and not over the pause button, the arc is built once and
    // then recomputed every frame.
    if (last.fingerId == fingerID && (last.phase == TouchPhase.Began || last.phase == TouchPhase.Moved || last.phase == TouchPhase.Stationary) && !IslandsManager.Instance.currentGameObject.IsOverPauseButton()) {
      if (!visiblePath) {
        // Spawns exactly numOfPoints points and parents them under pathParent.
        for (int i = 0; i < numOfPoints; i++) {
          GameObject newPoint = pathPointPool.Spawn();
          newPoint.transform.parent = pathParent;
          trajectoryPoints.Add(newPoint);
        }
        visiblePath = true;
      }
      
      if (!touching) {
        touching = true;
        fingerStartPos = Camera.main.ScreenToWorldPoint(last.position);
      }
      
      // While the camera scrolls, the anchor is shifted by the camera's x velocity times the frame
      // time, so it keeps its place on screen.
      if (cameraFollow.moving) fingerStartPos = new Vector3(fingerStartPos.x + cameraFollow.currentvelocity.x * Time.deltaTime, fingerStartPos.y, fingerStartPos.z);
      
      // The launch origin sits 50 units left of the frog, at the frog's height and z 0.
      var fromPos = new Vector3(frog.transform.position.x - 50f, frog.transform.position.y, 0);
      var toPos = Camera.main.ScreenToWorldPoint(last.position);
      // The finger point is clamped so it never lies right of the anchor.
      if (toPos.x > fingerStartPos.x) toPos = new Vector3(fingerStartPos.x, toPos.y, toPos.z);
      
      // Since dir is fromPos - fingerStartPos, fromPos cancels out and direction is half of toPos
      // - fingerStartPos. Example: anchor (100,50) and finger (40,20) give direction (-30,-15).
      // With fromPos (0,0), the preview target becomes (51,54).
      var dir =  fromPos - fingerStartPos;
      var direction =  toPos - fromPos + dir;
      direction /= 2f;
      toPos = new Vector3(fromPos.x - direction.x * 1.7f, fromPos.y - direction.y * 3.6f, 0);
      
      var force = CalculateForce(fromPos, toPos);
      var angle = Mathf.Atan2(force.y, force.x) * 180 / Mathf.PI;
      
      // Dividing the force by the rigidbody mass gives the velocity the arc is drawn with. Jump
      // reuses this math with factors 3 and 6.5 instead of 1.7 and 3.6.
      SetTrajectoryPoints(fromPos, force / frog.GetComponent<Rigidbody2D>().mass);
    } else if (last.fingerId == fingerID && (last.phase == TouchPhase.Ended || last.phase == TouchPhase.Canceled) && visiblePath) {
      foreach(GameObject point in trajectoryPoints) {
        point.SetActive(false);
      }
      trajectoryPoints.Clear();
      visiblePath = false;
      
      Jump(last);
      
      touching = false;
      fingerID = -1;
    }
  }

  private void TouchStart() {
    var last = IslandsManager.Instance.currentGameObject.Input.GetLastTouch();
    // Only a touch in its Began phase starts the game, so a finger that was already held down does
    // not.
    if (last.phase == TouchPhase.Began) {
      IslandsManager.Instance.currentGameObject.StartGame();
    }
  }
  
  /// <summary>
  /// Repeats the preview's target math on the release position, applies the result as an impulse,
  /// then detaches the frog from its column and flags it as jumping.
  /// </summary>
  private void Jump(Touch last) {
    frog.Rigid.gravityScale = 1f;
    var fromPos = new Vector3(frog.transform.position.x - 50f, frog.transform.position.y, 0);
    var toPos = Camera.main.ScreenToWorldPoint(last.position);
    // normalForce becomes false when the release point had to be clamped to the anchor. In that
    // case the column's colliders stay enabled.
    bool normalForce = true;
    
    if (toPos.x > fingerStartPos.x) {
      toPos = new Vector3(fingerStartPos.x, toPos.y, toPos.z);
      normalForce = false;
    }
    
    var dir =  fromPos - fingerStartPos;
    var direction =  toPos - fromPos + dir;
    direction /= 2f;
    toPos = new Vector3(fromPos.x - direction.x * 3f, fromPos.y - direction.y * 6.5f, 0);

    frog.Rigid.AddForce(CalculateForce(fromPos, toPos), ForceMode2D.Impulse);
    
    game.frogSound.clip = game.jumpClip;
    game.frogSound.Play();
    
    // The earthquake sound stops on a jump unless an earthquake boost is active.
    if (game.earthquakeSound.isPlaying && !game.earthquakeActive) {
      game.earthquakeSound.Stop();
    }
    
    if (normalForce) {
      frog.currentColumn.SetColliders(false);
    }
    
    frog.jumping = true;
    frog.currentColumn.hasFrog = false;
    
    // Reparenting to the game root means the frog no longer follows the column it left.
    frog.transform.parent = game.transform;
    frog.Anim.SetBool("jumping", true);
    
    cameraFollow.canMove = true;
  }

  /// <summary>
  /// Example: from (0,0) to (51,54) with power 1.5 gives a force of (76.5, 81).
  /// </summary>
  private Vector2 CalculateForce(Vector3 fromPos, Vector3 toPos) {
    return (new Vector2(toPos.x, toPos.y) - new Vector2(fromPos.x, fromPos.y)) * power;
  }
  
  /// <summary>
  /// Samples the projectile path start + v·t − (0, g·t²/2) at t = 0.1, 0.2 and so on up to
  /// numOfPoints × 0.1 seconds. Here g is the magnitude of Physics2D gravity, and velx and vely
  /// hold the speed and the angle in degrees, turned back into components with Cos and Sin. Each
  /// point is rotated to match the path's slope at its time.
  /// </summary>
  private void SetTrajectoryPoints(Vector3 startPos, Vector3 velocity) {
    float velx = Mathf.Sqrt(velocity.x * velocity.x + velocity.y * velocity.y);
    float vely = 180 / Mathf.PI * Mathf.Atan2(velocity.y, velocity.x);
    float fTime = 0;
    
    fTime += 0.1f;
    for (int i = 0; i < numOfPoints; i++) {
      float dx = velx * fTime * Mathf.Cos(vely * Mathf.PI/180);
      float dy = velx * fTime * Mathf.Sin(vely * Mathf.PI/180) - (Physics2D.gravity.magnitude * fTime * fTime / 2.0f);
      Vector3 pos = new Vector3(startPos.x + dx, startPos.y + dy, 0);
      trajectoryPoints[i].transform.position = pos;
      
      trajectoryPoints[i].transform.eulerAngles = new Vector3(0,0,Mathf.Atan2(velocity.y - Physics2D.gravity.magnitude * fTime, velocity.x) * 180 / Mathf.PI);
      
      fTime += 0.1f;
    }
  }

  /// <summary>
  /// Calls the pool's KillAll, empties the list and clears the arc and drag flags.
  /// </summary>
  public void Reset() {
    pathPointPool.KillAll();
    trajectoryPoints.Clear();
    visiblePath = false;
    touching = false;
    fingerID = -1;
  }
}
