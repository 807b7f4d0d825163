/*
 * Shows the arrow only while the power-up is visible, pointing it at the power-up each late
 * update.
 */
using UnityEngine;

public class CellPowerupArrow : CellBaseArrow
{
	public CellPowerUp powerup;

	public void Start()
	{
		renderer.enabled = false;
	}

	public void LateUpdate()
	{
		if (powerup.IsVisible())
		{
			renderer.enabled = true;
			UpdateTarget(powerup.transform.position);
		}
		else
		{
			renderer.enabled = false;
		}
	}

	private void RestartGame()
	{
		Start();
	}
}
