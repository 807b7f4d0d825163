using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays the ground to the right in pieces: a left tile, centre tiles and a right tile, each piece
/// after a gap. Tiles that went off screen (and so inactive) are laid again; a right tile leaving
/// the screen asks for the next piece.
/// </summary>
public class GroundTileSpawner : MonoBehaviour
{
    /// <summary>random: a random count of centre tiles and a random gap after the piece.</summary>
    public enum GroundType { random }

    public GroundTile leftTile;
    public GroundTile centerTile;
    public GroundTile rightTile;
    public int minCenterTiles = 1;
    public int maxCenterTiles = 4;
    public float minGap = 100;
    public float maxGap = 300;
    public int startPieces = 3;

    private readonly List<GroundTile> tiles = new List<GroundTile>();
    private float nextX;

    void Start()
    {
        nextX = transform.position.x;
        for (int i = 0; i < startPieces; i++)
        {
            SpawnGround(GroundType.random);
        }
    }

    public void SpawnGround(GroundType type)
    {
        Place(leftTile);
        int centerTiles = Random.Range(minCenterTiles, maxCenterTiles + 1);
        for (int i = 0; i < centerTiles; i++)
        {
            Place(centerTile);
        }
        Place(rightTile);
        nextX += Random.Range(minGap, maxGap);
    }

    private void Place(GroundTile prefab)
    {
        GroundTile tile = tiles.Find(t => !t.gameObject.activeSelf && t.tileType == prefab.tileType);
        if (tile == null)
        {
            tile = Instantiate(prefab, transform);
            tile.spawner = this;
            tiles.Add(tile);
        }
        tile.gameObject.SetActive(true);
        tile.transform.position = new Vector3(nextX + tile.width * 0.5f, transform.position.y, transform.position.z);
        nextX += tile.width;
    }
}
