/*
 * Powerup whose pickup turns on the player's shield for duration seconds.
 */
using UnityEngine;

public class BFPowerupShield : BFPowerup  {

  public float duration = 8;

  public override void PickPowerup()
  {
    BFPlayer.Player.EnableShield(duration);
  }
}
