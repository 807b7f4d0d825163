/*
 * Abstract base holding a cell's position, heading, movement stats and level. It derives size,
 * mass, speed and sprite sorting from the cell's level relative to the player's. Subclasses
 * implement Update and must assign collider before radius or LimitPosition are used.
 */
using System;
using UnityEngine;

namespace CellGame
{
  [System.Serializable]
  public abstract class Cell
  {
    public GameObject assignedGameObject;
    public Vector3 position;
    public Vector3 direction;
    public float speed;
    public float mass;
    public float difficulty;
    public float level;
    public bool alive;
    public float calculatedArea;
    protected CircleCollider2D collider;

    public abstract void Update(float dt, CellDirector parent);

    public float radius
    {
      get
      {
        return this.collider.radius;
      }
    }

    /// <summary>
    /// The offset is measured from the higher of the player's floored level and baseLevelScale.
    /// Cells above the player grow four times faster: levelScaleDiff 0.1, cell 7, player 5 gives
    /// 0.2 × 4 = 0.8, so the scale is 1.8. A cell above the player but not above baseLevelScale
    /// gets one step added instead.
    /// </summary>
    public float GetScale(CellDirector parent)
    {
      int cellLevel = Mathf.FloorToInt(this.level);
      int playerLevel = Mathf.FloorToInt(parent.player.level);
      float scaleOffset = (float) (cellLevel - Mathf.Max(playerLevel, parent.baseLevelScale)) * parent.levelScaleDiff;
      if (cellLevel > playerLevel)
      {
        if ((double) scaleOffset > 0.0)
          scaleOffset *= 4f;
        else
          scaleOffset += parent.levelScaleDiff;
      }
      return 1f + scaleOffset;
    }

    public void Setup(CellDirector parent)
    {
      // Positive levelsBelowPlayer means this cell is below the player's level: it gets lighter and
      // faster. Mass is kept within 0.2 to 2.
      int levelsBelowPlayer = Mathf.Max(Mathf.RoundToInt(parent.player.level), parent.baseLevelScale) - Mathf.RoundToInt(this.level);
      this.mass = Mathf.Clamp(1f - (float) levelsBelowPlayer * parent.levelMassDiff, 0.2f, 2f);
      this.speed = parent.moveSpeed + (float) levelsBelowPlayer * parent.levelSpeedDifference;
    }

    public void SetupGameObjectLayers()
    {
      // Children with sortingOrder 0 keep it. Positive orders become level + 10 and negative ones
      // its negation, e.g. 13 and -13 at level 3, so higher-level cells draw over lower ones.
      int sortingOrder = Mathf.FloorToInt(this.level) + 10;
      foreach (SpriteRenderer spriteRenderer in this.assignedGameObject.GetComponentsInChildren<SpriteRenderer>())
      {
        if (spriteRenderer.sortingOrder != 0)
          spriteRenderer.sortingOrder = spriteRenderer.sortingOrder <= 0 ? -sortingOrder : sortingOrder;
      }
    }

    protected void LimitPosition(float areaSize)
    {
      // The limit shrinks by the scaled radius, so the whole circle stays inside the square from
      // -areaSize to areaSize.
      this.calculatedArea = areaSize - this.collider.radius * this.assignedGameObject.transform.localScale.x;
      this.position.x = Mathf.Clamp(this.position.x, -this.calculatedArea, this.calculatedArea);
      this.position.y = Mathf.Clamp(this.position.y, -this.calculatedArea, this.calculatedArea);
    }
  }
}
