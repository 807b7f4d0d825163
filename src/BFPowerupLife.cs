/*
 * Powerup whose pickup tells the player that a life was picked.
 */
using UnityEngine;

public class BFPowerupLife : BFPowerup
{
  public override void PickPowerup()
  {
    BFPlayer.Player.OnLifePicked();
  }
}
