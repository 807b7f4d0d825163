/*
 * Arrow that follows its target AI cell each frame and is recolored according to progress derived
 * from the distance to it.
 */
using UnityEngine;

public class CellArrow : CellBaseArrow
{
  public CellGame.AICell target;

  public void Update()
  {
    this.UpdateTarget(this.target.position);
    this.UpdateColor(this.GetProgress(this.GetDistance(this.target.position)));
  }
}
