/*
 * AI cell that is a Predator when its floored level exceeds the player's and Prey otherwise,
 * steering each frame toward a seek point inside a grid cell. AssignGameObject binds a GameObject,
 * rescales and classifies the cell, and deactivates it when it is too small or visible where
 * spawning there isn't allowed. Grid cells count movement reservations: RandomizeTarget adds one
 * moving-out on currentCell and one moving-in on targetCell. ChangeCells, Kill and re-binding each
 * remove one of each, so increments and decrements have to stay paired.
 */
using DG.Tweening;
using UnityEngine;

namespace CellGame
{
  public class AICell : Cell
  {
    public AICell.AIType aiType
    {
      get
      {
        return this.type;
      }
    }

    private AICell.AIType type;
    private AICell.AIBehaviour behaviour;
    /// <summary>
    /// Kept squared so it can be compared with squared distances without square roots.
    /// </summary>
    private float seeDistanceSqr;
    /// <summary>
    /// Largest angle in degrees between the heading and the direction to the player at which a
    /// wandering cell reacts.
    /// </summary>
    private float fov;
    private Vector2 seekPoint;
    /// <summary>
    /// While in Attack, this bounds how long the chase lasts.
    /// </summary>
    private float timeToSeekPointChange;
    /// <summary>
    /// Cooldown after a chase ends; a predator can't start another chase until it reaches zero.
    /// </summary>
    private float specialTimer;
    private CellDirector.GridCell currentCell;
    private CellDirector.GridCell targetCell;

    /// <summary>
    /// With reset and a gridCell, the cell starts fresh in that grid cell. Without reset, it is
    /// re-bound while live, so it first releases its reservations.
    /// </summary>
    public void AssignGameObject(GameObject obj, CellDirector parent, bool reset, bool canSpawnInVisibleArea, CellDirector.GridCell gridCell = null)
    {
      PlayerCell player = parent.player;
      this.assignedGameObject = obj;
      if (reset && gridCell != null)
        this.currentCell = gridCell;
      obj.transform.position = this.position;
      obj.transform.up = this.direction;
      if (!reset)
      {
        // A live cell gives up its reservation here; RandomizeTarget below makes a new one.
        --this.currentCell.movingOutObjects;
        --this.targetCell.movingInObjects;
        // Whole levels the player crossed since previousLevel; e.g. 2.7 to 4.1 gives 4 - 2 = 2.
        int levelsGained = Mathf.FloorToInt(player.level) - Mathf.FloorToInt(player.previousLevel);
        // Only cells outside the camera view may gain those levels, each time with probability
        // enemyLevelUpProability.
        if (levelsGained > 0 && !GeometryUtility.TestPlanesAABB(parent.cameraPlanes, obj.GetComponent<SpriteRenderer>().bounds) && (double) Random.Range(0.0f, 1f) <= (double) parent.enemyLevelUpProability)
          this.level += (float) levelsGained;
      }
      float scale = this.GetScale(parent);
      // Cells that would render smaller than minimumScale are dropped instead of shown.
      if ((double) scale < (double) parent.minimumScale)
      {
        this.alive = false;
        this.assignedGameObject.SetActive(false);
      }
      else
      {
        // A cell exactly the player's size is shrunk by half a level step, so the two never match.
        if ((double) scale == (double) player.assignedGameObject.transform.localScale.x)
          scale -= parent.levelScaleDiff / 2f;
        // Only scales under 0.1 are raised, to 0.2; scales from 0.1 to 0.2 are kept.
        if ((double) scale < 0.100000001490116)
          scale = 0.2f;
        // Once the game has started, scale changes tween over half a second; before that they
        // apply at once.
        if (IslandsManager.Instance.currentGameObject.isGameStarted)
          obj.transform.DOScale(new Vector3(scale, scale, 1f), 0.5f);
        else
          obj.transform.localScale = new Vector3(scale, scale, 1f);
        if (!canSpawnInVisibleArea && this.IsVisible(parent.cameraPlanes))
        {
          this.alive = false;
          this.assignedGameObject.SetActive(false);
        }
        else
        {
          obj.GetComponent<CellBehaviour>().cell = this;
          // Levels are floored first, so cell 5.9 against player 5.2 gives 0 and the cell is Prey.
          int levelsAbovePlayer = Mathf.FloorToInt(this.level) - Mathf.FloorToInt(player.level);
          AICell.AIType type;
          if (levelsAbovePlayer > 0)
          {
            obj.tag = "Deadly";
            type = AICell.AIType.Predator;
          }
          else
          {
            obj.tag = "Interactive";
            type = AICell.AIType.Prey;
          }
          // Behaviour and timers reset only on a role change or a fresh spawn, so a cell keeping
          // its role keeps its chase state and cooldown.
          if (type != this.type || reset)
          {
            this.type = type;
            this.behaviour = AICell.AIBehaviour.Wander;
            this.specialTimer = 0.0f;
            this.timeToSeekPointChange = 0.0f;
          }
          // Higher cell difficulty moves see distance and FOV toward their maximums.
          float cellDifficulty = parent.GetCellDifficulty(this.difficulty);
          float seeDistance = Mathf.Lerp(parent.minSeeDistance, parent.maxSeeDistance, cellDifficulty);
          this.seeDistanceSqr = seeDistance * seeDistance;
          this.fov = Mathf.Lerp(parent.minFOV, parent.maxFOV, cellDifficulty);
          this.collider = this.assignedGameObject.GetComponent<CircleCollider2D>();
          // Setup recomputes mass and speed from levels, so it must run before the mass reduction
          // below.
          this.Setup(parent);
          this.RandomizeTarget(parent);
          this.SetupGameObjectLayers();
          // Lower mass means stronger steering; e.g. mass 1 at difficulty 0.5 becomes 0.75, and at
          // difficulty 1 it becomes 0.5.
          this.mass = Mathf.Lerp(this.mass, this.mass / 2f, cellDifficulty);
        }
      }
    }

    /// <summary>
    /// Samples points in a random grid cell until one lies farther than seekDistance from the cell,
    /// so a new target isn't reached on the spot.
    /// </summary>
    private void RandomizeTarget(CellDirector parent)
    {
      float seekDistanceSqr = parent.seekDistance * parent.seekDistance;
      this.targetCell = parent.GetRandomGridCell(this.currentCell);
      Vector2 toSeekPoint;
      do
      {
        this.seekPoint = this.targetCell.RandomPosition();
        toSeekPoint = this.seekPoint - (Vector2) this.position;
      }
      while ((double) toSeekPoint.sqrMagnitude <= (double) seekDistanceSqr);
      ++this.currentCell.movingOutObjects;
      ++this.targetCell.movingInObjects;
    }

    /// <summary>
    /// attack forces the cell to react to the player regardless of distance and viewing angle.
    /// </summary>
    public void Update(float dt, CellDirector parent, bool attack)
    {
      // Collider radius in world units, using x scale since scaling is uniform.
      float scaledRadius = this.collider.radius * this.assignedGameObject.transform.localScale.x;
      this.timeToSeekPointChange -= dt;
      this.specialTimer -= dt;
      // Distance uses the squared distance to the player, minus this cell's
      // scaled radius.
      float distanceSqrToPlayer = (this.position - parent.player.position).sqrMagnitude - scaledRadius * scaledRadius;
      if ((double) distanceSqrToPlayer <= (double) this.seeDistanceSqr || attack)
      {
        if (this.behaviour == AICell.AIBehaviour.Attack)
        {
          // A chase ends when its time runs out unless it is forced, and then the cooldown starts.
          if ((double) this.timeToSeekPointChange <= 0.0 && !attack)
          {
            this.behaviour = AICell.AIBehaviour.Wander;
            this.specialTimer = parent.chaseCooldownTime;
          }
        }
        else if (this.behaviour == AICell.AIBehaviour.Wander)
        {
          Vector3 to = (parent.player.position - this.position).normalized;
          // Angle between heading and the direction toward the player, folded into 0..180 so it
          // can be compared with fov.
          float angleToPlayer = Quaternion.FromToRotation(this.direction, to).eulerAngles.z;
          if ((double) angleToPlayer > 180.0)
            angleToPlayer = 360f - angleToPlayer;
          if ((double) angleToPlayer <= (double) this.fov || attack)
          {
            switch (this.type)
            {
              case AICell.AIType.Predator:
                // A predator starts chasing only after its cooldown, and then chases for
                // maximumChaseTime.
                if ((double) this.specialTimer <= 0.0)
                {
                  this.behaviour = AICell.AIBehaviour.Attack;
                  this.timeToSeekPointChange = parent.maximumChaseTime;
                  break;
                }
                break;
              // Prey flees as soon as it notices the player, with no cooldown.
              case AICell.AIType.Prey:
                this.behaviour = AICell.AIBehaviour.Run;
                break;
            }
          }
        }
      }
      else if ((double) distanceSqrToPlayer > (double) this.seeDistanceSqr * 10.0)
        this.behaviour = AICell.AIBehaviour.Wander;
      switch (this.behaviour)
      {
        case AICell.AIBehaviour.Attack:
          // Attacking retargets to the player's current position every frame.
          this.seekPoint = (Vector2) parent.player.position;
          break;
        case AICell.AIBehaviour.Run:
          // Fleeing aims one speed length directly away from the player.
          this.seekPoint = (Vector2) (this.position + (this.position - parent.player.position).normalized * this.speed);
          break;
      }
      float stepLength = this.speed * dt;
      float seekDistance = parent.seekDistance;
      Vector2 toSeekPoint = this.seekPoint - (Vector2) this.position;
      // Reaching the seek point completes the move between grid cells and picks a new target.
      if ((double) toSeekPoint.sqrMagnitude <= (double) seekDistance * (double) seekDistance)
      {
        this.ChangeCells();
        this.RandomizeTarget(parent);
        toSeekPoint = this.seekPoint - (Vector2) this.position;
      }
      Vector2 previousPosition = (Vector2) this.position;
      Vector2 currentStep = (Vector2) this.direction * stepLength;
      Vector2 desiredStep = toSeekPoint.normalized * stepLength;
      // Steering is the desired step minus the current step; e.g. heading (1,0), target straight
      // up, step 2: steering = (0,2) - (2,0) = (-2,2), before the cap and division by mass.
      Vector2 steering = desiredStep - currentStep;
      if ((double) steering.sqrMagnitude > (double) parent.maxSteeringForce * (double) parent.maxSteeringForce)
        steering = steering.normalized * parent.maxSteeringForce;
      Vector2 steeringAcceleration = steering / this.mass;
      // The direction is renormalized, so steering only turns the cell; each step still covers
      // speed * dt.
      this.direction = (Vector3) (currentStep + steeringAcceleration * dt).normalized;
      this.position += this.direction * stepLength;
      if ((Object) this.assignedGameObject != (Object) null && this.assignedGameObject.activeSelf)
      {
        this.LimitPosition(parent.gameAreaSize);
        this.assignedGameObject.transform.position = this.position;
        this.assignedGameObject.transform.up = this.direction;
        // If the step left the cell where it was, e.g. when the clamp holds it at the area edge,
        // it drops its reservations and picks a new target.
        if (previousPosition == (Vector2) this.position)
        {
          --this.currentCell.movingOutObjects;
          --this.targetCell.movingInObjects;
          this.RandomizeTarget(parent);
        }
      }
    }

    /// <summary>
    /// Moves one object count from current to target and releases both reservations of the
    /// completed move.
    /// </summary>
    private void ChangeCells()
    {
      --this.currentCell.movingOutObjects;
      --this.currentCell.curentObjects;
      ++this.targetCell.curentObjects;
      --this.targetCell.movingInObjects;
    }

    /// <summary>
    /// Removes the cell from its grid cell's count and releases its pending move before
    /// deactivating it.
    /// </summary>
    public void Kill()
    {
      --this.currentCell.curentObjects;
      --this.currentCell.movingOutObjects;
      --this.targetCell.movingInObjects;
      this.assignedGameObject.SetActive(false);
      this.alive = false;
    }

    /// <summary>
    /// True when the sprite's bounds intersect the camera frustum planes.
    /// </summary>
    public bool IsVisible(Plane[] cameraPlanes)
    {
      return GeometryUtility.TestPlanesAABB(cameraPlanes, this.assignedGameObject.GetComponent<SpriteRenderer>().bounds);
    }

    /// <summary>
    /// Plain update, never forcing an attack.
    /// </summary>
    public override void Update(float dt, CellDirector parent)
    {
      this.Update(dt, parent, false);
    }

    public enum AIType
    {
      Predator,
      Prey,
    }

    private enum AIBehaviour
    {
      Wander,
      Attack,
      Run,
    }
  }
}
