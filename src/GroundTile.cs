/*
 * When a right-edge tile stops being visible to any camera while the current minigame runs, it
 * asks its spawner for random ground; every tile then deactivates itself.
 */
using UnityEngine;

public class GroundTile : MonoBehaviour
{

    public enum TileType
    { left = 0, center = 1, right = 2 };
    public TileType tileType;

    public GroundTileSpawner spawner
    {
        get;
        set;
    }

    void OnBecameInvisible()
    {
        if (tileType == TileType.right && IslandsManager.Instance.currentGameObject.isRunning)
        {
            spawner.SpawnGround(GroundTileSpawner.GroundType.random);
        }
        gameObject.SetActive(false);
    }

    public int width;
    public int height;

}
