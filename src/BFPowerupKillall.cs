/*
 * Powerup whose pickup tells the game logic to kill every enemy.
 */
using UnityEngine;

public class BFPowerupKillall : BFPowerup {
  public override void PickPowerup()
  {
    BFGameLogic.Instance.KillAll();
  }
}
