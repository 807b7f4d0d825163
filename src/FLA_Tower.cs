/*
 * Moves a tower's child named "moving_part" by 5 units per physics step while the current game
 * runs and moving is set. setting 0 and 1 choose opposite step signs for the same moveUp flag. Any
 * other setting leaves the part where it is.
 */
using UnityEngine;

public class FLA_Tower : MonoBehaviour
{
    // Is tower moving?
    public bool moving;

    // Choice of tower moving.
    public int setting;

    // Tower is moving up or down?
    private bool moveUp;

    ///
    /// Tower move UP or DOWN.
    /// 
    private void FixedUpdate()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            MoveTower();
        }
    }

    /// <summary>
    /// Moving of tower.
    /// </summary>
    private void MoveTower()
    {
        if (moving)
        {
            // Down tower.
            if (setting == 0)
            {
                if (moveUp)
                {
                    // The step is applied to the world position on each FixedUpdate, so the speed
                    // is tied to the fixed timestep. The bounds are checked on the local position,
                    // relative to the tower.
                    transform.FindChild("moving_part").position = new Vector3(transform.FindChild("moving_part").position.x, transform.FindChild("moving_part").position.y + 5.0F);

                    // Starting from local y 0 and moving up, the flag flips after 72 steps,
                    // because 0 + 5 × 72 = 360.
                    if (transform.FindChild("moving_part").localPosition.y >= 360.0F)
                    {
                        moveUp = false;
                    }
                }
                else
                {
                    transform.FindChild("moving_part").position = new Vector3(transform.FindChild("moving_part").position.x, transform.FindChild("moving_part").position.y - 5.0F);

                    // At -35 or below the part turns back upward, so with setting 0 it moves
                    // between about -35 and 360.
                    if (transform.FindChild("moving_part").localPosition.y <= -35.0F)
                    {
                        moveUp = true;
                    }
                }
            }
            // Up tower.
            else if (setting == 1)
            {
                if (moveUp)
                {
                    // With setting 1 the step signs are swapped, but the flag is still tested
                    // against the same bounds as for setting 0.
                    transform.FindChild("moving_part").position = new Vector3(transform.FindChild("moving_part").position.x, transform.FindChild("moving_part").position.y - 5.0F);

                    if (transform.FindChild("moving_part").localPosition.y >= 360.0F)
                    {
                        moveUp = false;
                    }
                }
                else
                {
                    transform.FindChild("moving_part").position = new Vector3(transform.FindChild("moving_part").position.x, transform.FindChild("moving_part").position.y + 5.0F);

                    if (transform.FindChild("moving_part").localPosition.y <= -35.0F)
                    {
                        moveUp = true;
                    }
                }
            }
        }
    }
}
