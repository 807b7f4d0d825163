/*
 * Decorates a terrain tile in Awake with random ornaments. It first places a few foreground pieces
 * on distinct preset spawn points, then places up to MaxSideOrnamentsCount side pieces at the
 * camera's left or right edge. Each prefab and spawn point is removed from this component's lists
 * once used, so nothing repeats within one tile. The event args class only carries a generated
 * tile to event handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Minigames.Dinosaurs.FollowDreams.Scripts
{
    public class TerrainGeneratorEventArgs : EventArgs
    {
        public TerrainGeneratorEventArgs(TerrainTile generatedTile)
        {
            GeneratedTile = generatedTile;
        }

        public TerrainTile GeneratedTile { get; private set; }
    }

    public class TerrainTile : MonoBehaviour
    {
        public Transform[] Waypoints;
        public List<Transform> OrnamentsSpawnPositions;
        public List<SpriteRenderer> OrnamentsPrefabs;
        public List<SpriteRenderer> SideOrnamentsPrefabs;
        public int MaxSideOrnamentsCount = 2;
        public int MaxFirstPlanOrnamentsCount = 1;

        protected void Awake()
        {
            // Capping at the prefab count keeps the side loop from drawing from an emptied list,
            // because each pick is removed.
            MaxSideOrnamentsCount = Mathf.Min(MaxSideOrnamentsCount, SideOrnamentsPrefabs.Count);
            var thisSprite = GetComponent<SpriteRenderer>();
            // Integer Random.Range excludes its upper bound, so with 4 spawn points and 3 prefabs
            // the count is 1 or 2.
            var ornamentsCount = Random.Range(1, Mathf.Min(OrnamentsSpawnPositions.Count, OrnamentsPrefabs.Count));
            for (var i = 0; i < ornamentsCount; i++)
            {
                var ornamentPrefab = OrnamentsPrefabs[Random.Range(0, OrnamentsPrefabs.Count)];
                // Removing the pick means a later iteration cannot choose the same prefab again.
                OrnamentsPrefabs.Remove(ornamentPrefab);
                var spawnPosition = OrnamentsSpawnPositions[Random.Range(0, OrnamentsSpawnPositions.Count)];
                OrnamentsSpawnPositions.Remove(spawnPosition);
                var ornamentObject = Instantiate(ornamentPrefab.gameObject, spawnPosition.position,
                    Quaternion.identity);
                ornamentObject.transform.parent = transform;
            }

            var sideOrnamentsCount = Random.Range(0, MaxSideOrnamentsCount + 1);
            // Mathf.Sign returns 1 for zero, so side is always -1 or 1.
            var side = Mathf.Sign(Random.Range(-1f, 1f));
            for (var i = 0; i < sideOrnamentsCount; i++)
            {
                var ornamentPrefab = SideOrnamentsPrefabs[Random.Range(0, SideOrnamentsPrefabs.Count)];
                SideOrnamentsPrefabs.Remove(ornamentPrefab);
                // Clamp01 maps side -1 to viewport 0, the left edge, and side 1 to viewport 1, the
                // right edge.
                var spawnX = Camera.main.ViewportToWorldPoint(new Vector3(Mathf.Clamp01(side), 0)).x;
                // The height is a random point between 20% and 80% of this tile's sprite height.
                // It is added in local space below.
                var spawnY = Random.Range(0.2f * thisSprite.sprite.bounds.size.y, 0.8f * thisSprite.sprite.bounds.size.y);
                var ornamentObject = Instantiate(ornamentPrefab.gameObject,
                    transform.position.SetX(spawnX), Quaternion.identity);
                ornamentObject.transform.parent = transform;
                var scale = ornamentObject.transform.localScale;
                // Side -1 mirrors the sprite horizontally, so left-edge pieces face the other way.
                scale.x = side;
                ornamentObject.transform.localScale = scale;
                var ornamentPosition = ornamentObject.transform.localPosition;
                ornamentPosition.y += spawnY;
                ornamentObject.transform.localPosition = ornamentPosition;
                // Flipping side puts a second side ornament on the opposite edge from the first.
                side *= -1;
            }
        }
    }
}
