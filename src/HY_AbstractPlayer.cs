/*
 * Contract for a player: data setup, restart, goal flag, and disc and start positions.
 */
using UnityEngine;

public interface HY_AbstractPlayer {

	void InitData();

	void RestartGame();

	void SetGoal(bool value);

    Vector2 GetDiscPos();

    Vector2 GetStartPos();

}
