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
    private float seeDistanceSqr;
    private float fov;
    private Vector2 seekPoint;
    private float timeToSeekPointChange;
    private float specialTimer;
    private CellDirector.GridCell currentCell;
    private CellDirector.GridCell targetCell;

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
        // Counts the whole levels the player gained since the previous level; only those gains can
        // push this cell up.
        int num = Mathf.FloorToInt(player.level) - Mathf.FloorToInt(player.previousLevel);
        // Only cells outside the camera level up, so a visible enemy never grows in front of the
        // player.
        if (num > 0 && !GeometryUtility.TestPlanesAABB(parent.cameraPlanes, obj.GetComponent<SpriteRenderer>().bounds) && (double) Random.Range(0.0f, 1f) <= (double) parent.enemyLevelUpProability)
          this.level += (float) num;
      }
      float scale = this.GetScale(parent);
      if ((double) scale < (double) parent.minimumScale)
      {
        this.alive = false;
        this.assignedGameObject.SetActive(false);
      }
      else
      {
        // A cell exactly the player's size is shrunk by half a level step so sizes never look
        // equal.
        if ((double) scale == (double) player.assignedGameObject.transform.localScale.x)
          scale -= parent.levelScaleDiff / 2f;
        // Any scale below 0.1 is raised to 0.2 rather than to 0.1.
        if ((double) scale < 0.100000001490116)
          scale = 0.2f;
        // Once play has started the resize is tweened over half a second; before that it is set at
        // once.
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
          // Only cells at least one whole level above the player are predators; equal level counts
          // as prey.
          int num = Mathf.FloorToInt(this.level) - Mathf.FloorToInt(player.level);
          AICell.AIType type;
          if (num > 0)
          {
            obj.tag = "Deadly";
            type = AICell.AIType.Predator;
          }
          else
          {
            obj.tag = "Interactive";
            type = AICell.AIType.Prey;
          }
          // Behaviour resets only when the role flips or on reset, so a chase in progress is not
          // broken by a plain refresh.
          if (type != this.type || reset)
          {
            this.type = type;
            this.behaviour = AICell.AIBehaviour.Wander;
            this.specialTimer = 0.0f;
            this.timeToSeekPointChange = 0.0f;
          }
          float cellDifficulty = parent.GetCellDifficulty(this.difficulty);
          float num2 = Mathf.Lerp(parent.minSeeDistance, parent.maxSeeDistance, cellDifficulty);
          this.seeDistanceSqr = num2 * num2;
          this.fov = Mathf.Lerp(parent.minFOV, parent.maxFOV, cellDifficulty);
          this.collider = this.assignedGameObject.GetComponent<CircleCollider2D>();
          this.Setup(parent);
          this.RandomizeTarget(parent);
          this.SetupGameObjectLayers();
          // Harder cells get lighter, down to half mass, which makes them steer more sharply.
          this.mass = Mathf.Lerp(this.mass, this.mass / 2f, cellDifficulty);
        }
      }
    }

    private void RandomizeTarget(CellDirector parent)
    {
      // Picks points until one lies farther than seekDistance; otherwise Update would take it as
      // already reached and pick again at once.
      float num1 = parent.seekDistance * parent.seekDistance;
      this.targetCell = parent.GetRandomGridCell(this.currentCell);
      Vector2 vector2;
      do
      {
        this.seekPoint = this.targetCell.RandomPosition();
        vector2 = this.seekPoint - (Vector2) this.position;
      }
      while ((double) vector2.sqrMagnitude <= (double) num1);
      // Reserves the move in both grid cells; ChangeCells or Kill must undo these counts.
      ++this.currentCell.movingOutObjects;
      ++this.targetCell.movingInObjects;
    }

    public void Update(float dt, CellDirector parent, bool attack)
    {
      float num1 = this.collider.radius * this.assignedGameObject.transform.localScale.x;
      this.timeToSeekPointChange -= dt;
      this.specialTimer -= dt;
      // Distance uses the squared distance to the player, minus this cell's
      // scaled radius.
      float num2 = (this.position - parent.player.position).sqrMagnitude - num1 * num1;
      if ((double) num2 <= (double) this.seeDistanceSqr || attack)
      {
        if (this.behaviour == AICell.AIBehaviour.Attack)
        {
          // A chase ends when maximumChaseTime runs out, unless attack is forced; a cooldown then
          // blocks the next chase.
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
          float num3 = Quaternion.FromToRotation(this.direction, to).eulerAngles.z;
          if ((double) num3 > 180.0)
            num3 = 360f - num3;
          if ((double) num3 <= (double) this.fov || attack)
          {
            switch (this.type)
            {
              case AICell.AIType.Predator:
                if ((double) this.specialTimer <= 0.0)
                {
                  this.behaviour = AICell.AIBehaviour.Attack;
                  this.timeToSeekPointChange = parent.maximumChaseTime;
                  break;
                }
                break;
              case AICell.AIType.Prey:
                this.behaviour = AICell.AIBehaviour.Run;
                break;
            }
          }
        }
      }
      else if ((double) num2 > (double) this.seeDistanceSqr * 10.0)
        this.behaviour = AICell.AIBehaviour.Wander;
      switch (this.behaviour)
      {
        case AICell.AIBehaviour.Attack:
          this.seekPoint = (Vector2) parent.player.position;
          break;
        case AICell.AIBehaviour.Run:
          // Flees by aiming one speed length straight away from the player.
          this.seekPoint = (Vector2) (this.position + (this.position - parent.player.position).normalized * this.speed);
          break;
      }
      float num4 = this.speed * dt;
      float seekDistance = parent.seekDistance;
      Vector2 vector2_1 = this.seekPoint - (Vector2) this.position;
      // Reaching the seek point moves the cell into the target grid cell and picks a new target.
      if ((double) vector2_1.sqrMagnitude <= (double) seekDistance * (double) seekDistance)
      {
        this.ChangeCells();
        this.RandomizeTarget(parent);
        vector2_1 = this.seekPoint - (Vector2) this.position;
      }
      Vector2 other1 = (Vector2) this.position;
      Vector2 vector2_2 = (Vector2) this.direction * num4;
      Vector2 other2 = vector2_1.normalized * num4;
      // Steering is desired motion minus current motion, capped at maxSteeringForce and divided by
      // mass, so heavier cells turn more slowly.
      Vector2 vector2_3 = other2 - vector2_2;
      if ((double) vector2_3.sqrMagnitude > (double) parent.maxSteeringForce * (double) parent.maxSteeringForce)
        vector2_3 = vector2_3.normalized * parent.maxSteeringForce;
      Vector2 vector2_4 = vector2_3 / this.mass;
      this.direction = (Vector3) (vector2_2 + vector2_4 * dt).normalized;
      this.position += this.direction * num4;
      if ((Object) this.assignedGameObject != (Object) null && this.assignedGameObject.activeSelf)
      {
        this.LimitPosition(parent.gameAreaSize);
        this.assignedGameObject.transform.position = this.position;
        this.assignedGameObject.transform.up = this.direction;
        // If clamping to the area edge stopped all movement, a new target is picked to avoid
        // sticking at the wall.
        if (other1 == (Vector2) this.position)
          this.RandomizeTarget(parent);
      }
    }

    private void ChangeCells()
    {
      --this.currentCell.movingOutObjects;
      --this.currentCell.curentObjects;
      ++this.targetCell.curentObjects;
      --this.targetCell.movingInObjects;
    }

    /// <summary>
    /// Releases this cell's grid counts and the reservation made in RandomizeTarget.
    /// </summary>
    public void Kill()
    {
      --this.currentCell.curentObjects;
      --this.currentCell.movingOutObjects;
      --this.targetCell.movingInObjects;
      this.assignedGameObject.SetActive(false);
      this.alive = false;
    }

    public bool IsVisible(Plane[] cameraPlanes)
    {
      return GeometryUtility.TestPlanesAABB(cameraPlanes, this.assignedGameObject.GetComponent<SpriteRenderer>().bounds);
    }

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
