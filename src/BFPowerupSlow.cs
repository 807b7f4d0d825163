/*
 * Powerup whose pickup tells the game logic that slow was picked.
 */
using UnityEngine;

public class BFPowerupSlow : BFPowerup
{
  public override void PickPowerup()
  {
    BFGameLogic.Instance.OnSlowPicked();
  }
}
