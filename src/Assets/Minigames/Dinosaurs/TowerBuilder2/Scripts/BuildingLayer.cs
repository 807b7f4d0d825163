/*
 * Builds one horizontal layer of a stacked tower. Initialize creates a row of pile sprites and
 * starts Move, which slides the row back and forth between the screen edges until Stop is called.
 * Stop cuts off piles hanging past the bounds left by the layer below and drops them. It then
 * moves those shared bound transforms onto the surviving piles and writes the survivor count to
 * static CurrentSize, so the next layer starts at that size. Surviving layers get fading-in
 * ornaments on top and at their sides, and SpawnBonusSign reuses the side placement for a
 * translated score sign.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Minigames.Dinosaurs.TowerBuilder2.Scripts
{
    [Serializable]
    public class PileSet
    {
        /// <summary>
        /// Sprites cycled across one layer's piles: pile i uses entry i modulo the array length.
        /// </summary>
        public Sprite[] Piles;
    }

    [Serializable]
    public class Ornament
    {
        /// <summary>
        /// Added to the spawn y so the ornament sits at its intended height above the layer.
        /// </summary>
        public float HeightOffset;
        public SpriteRenderer OrnamentPrefab;
    }

    public class BuildingLayer : MonoBehaviour
    {
        public PileSet[] Piles;
        public float PilesOffset;
        public float PilesDropInterval = 0.1f;
        public float PilesDropTime = 1f;
        [Range(0, 1)] public float PilesCutoffValue = 0.55f;
        public float OrnamentsShowTime = 0.7f;
        public Ornament[] WindowsOrnaments;
        public Ornament[] OtherOrnaments;
        public Ornament[] SideOrnaments;
        public Ornament BonusScoreSign;

        /// <summary>
        /// Piles still part of the layer, ordered left to right. Stop removes cut-off piles from
        /// both ends.
        /// </summary>
        private readonly List<SpriteRenderer> _activePiles = new List<SpriteRenderer>();
        private Coroutine _movementCoroutine;
        private Transform _leftBound;
        private Transform _rightBound;
        private TowerBuilderController _gameController;
        /// <summary>
        /// Static and lowered once per layer, so each new layer gets a lower sorting order than
        /// every earlier one. It starts ten below int.MaxValue.
        /// </summary>
        private static int _sortingOrder = 2147483637;
        /// <summary>
        /// Static, so the pile set rotates across all layers rather than within one layer.
        /// </summary>
        private static int _selectedPileSet = 0;
        /// <summary>
        /// Number of piles the next Initialize creates. Stop overwrites it with the survivor count,
        /// so it must be set before the first layer.
        /// </summary>
        public static int CurrentSize { get; set; }

        /// <summary>
        /// Needs CurrentSize above zero, because Move reads the first and last pile as soon as it
        /// starts.
        /// </summary>
        public void Initialize(float movementDirection, float movementSpeed, Transform leftBound, Transform rightBound,
            TowerBuilderController gameController)
        {
            _gameController = gameController;
            _rightBound = rightBound;
            _leftBound = leftBound;
            var nextPilePosition = 0f;
            for (var i = 0; i < CurrentSize; i++)
            {
                var pileGo = new GameObject(string.Format("Pile_{0}", i));
                pileGo.transform.parent = transform;
                // Piles sit PilesOffset apart in local space, with pile i at i * PilesOffset.
                pileGo.transform.localPosition = new Vector3(nextPilePosition, 0);
                var pileRenderer = pileGo.AddComponent<SpriteRenderer>();
                pileRenderer.sortingOrder = _sortingOrder;
                pileRenderer.sprite = Piles[_selectedPileSet].Piles[i % Piles[_selectedPileSet].Piles.Length];
                nextPilePosition += PilesOffset;
                _activePiles.Add(pileRenderer);
            }

            _selectedPileSet = (_selectedPileSet + 1) % Piles.Length;
            _sortingOrder--;

            //Subtract half the current size so that the bottom of the building will always stay in the center of the _leftBound and _rightBound
            var newPosition = transform.position;
            newPosition.x -= nextPilePosition / 2;
            transform.position = newPosition;

            _movementCoroutine = StartCoroutine(Move(movementDirection, movementSpeed));
        }

        /// <summary>
        /// Stops the movement of this building layer
        /// </summary>
        /// <param name="perfectStop">true if this layer was perfectly aligned with the tower, false otherwise</param>
        /// <returns>True, if any part of this layer is still visible on the screen, false otherwise</returns>
        public bool Stop(out bool perfectStop)
        {
            // Cuts are judged on the position where the layer halted. This relies on the movement
            // coroutine started by Initialize.
            StopCoroutine(_movementCoroutine);
            var leftSidePiles = new Queue<SpriteRenderer>();
            var rightSidePiles = new Queue<SpriteRenderer>();
            // Piles are taken from the left end while they overhang the left bound by more than
            // PilesCutoffValue of a pile step. With PilesOffset 100 and cutoff 0.55, a pile 54
            // units past the bound stays and one 56 units past is cut.
            while (_activePiles.Count > 0 &&
                   _activePiles[0].transform.position.x < _leftBound.position.x - PilesOffset * PilesCutoffValue)
            {
                leftSidePiles.Enqueue(_activePiles[0]);
                _activePiles.RemoveAt(0);
            }

            while (_activePiles.Count > 0 &&
                   _activePiles.Last().transform.position.x >
                   _rightBound.position.x + PilesOffset * PilesCutoffValue)
            {
                // Queued from the outer end inward, so DropPiles drops the outermost pile first.
                rightSidePiles.Enqueue(_activePiles[_activePiles.Count - 1]);
                _activePiles.RemoveAt(_activePiles.Count - 1);
            }

            StartCoroutine(DropPiles(leftSidePiles));
            StartCoroutine(DropPiles(rightSidePiles));

            // This becomes zero when nothing survives, so following layers would be built with no
            // piles.
            CurrentSize = _activePiles.Count;
            perfectStop = leftSidePiles.Count == 0 && rightSidePiles.Count == 0;
            if (_activePiles.Count > 0)
            {
                // These are the transforms handed in by the caller, so the next layer is measured
                // against this layer's surviving span.
                _leftBound.position = _activePiles[0].transform.position;
                _rightBound.position = _activePiles[_activePiles.Count - 1].transform.position;
                // Passing the cut width lets ornament placement start at the first surviving pile
                // rather than at the layer's origin.
                SpawnOrnaments(leftSidePiles.Count * PilesOffset);
                _gameController.StopSound.Play();
                return true;
            }
            return false;
        }

        private void SpawnOrnaments(float leftSideOffset)
        {
            // One ornament part per full 7 surviving piles, up to 3. For example, 6 piles give
            // none and 15 piles give 2.
            var partsCount = Mathf.Clamp(Mathf.FloorToInt(_activePiles.Count / (float) 7), 0, 3);
            var spawnedParts = new List<int>();
            for (var i = 0; i < partsCount; i++)
            {
                spawnedParts.Add(i);
            }

            var spawnedOrnaments = new List<GameObject>();
            for (var i = 0; i < partsCount; i++)
            {
                // Every part is used once; drawing without replacement only randomizes which part
                // gets which ornament kind.
                var spawnPart = spawnedParts[Random.Range(0, spawnedParts.Count)];
                spawnedParts.Remove(spawnPart);
                Ornament ornamentPrefab;
                // Every pick except the last comes from OtherOrnaments, so each layer with parts
                // gets exactly one window ornament.
                if (partsCount - i >= 2)
                {
                    ornamentPrefab = OtherOrnaments[Random.Range(0, OtherOrnaments.Length)];
                }
                else
                {
                    ornamentPrefab = WindowsOrnaments[Random.Range(0, WindowsOrnaments.Length)];
                }

                var ornamentSpawnPosition = transform.position;
                ornamentSpawnPosition.x = ornamentSpawnPosition.x + leftSideOffset;
                // The span is the pile steps plus one sprite width, split into equal parts, with
                // each ornament at its part's middle. With 14 piles, offset 100 and width 120, the
                // span is 1420 and two parts center at 355 and 1065.
                ornamentSpawnPosition.x += (spawnPart + 0.5f) *
                                          ((_activePiles.Count * PilesOffset + _activePiles[0].sprite.rect.width -
                                            PilesOffset) / partsCount);
                ornamentSpawnPosition.y += ornamentPrefab.HeightOffset;
                var ornament = Instantiate(ornamentPrefab.OrnamentPrefab.gameObject, ornamentSpawnPosition,
                    ornamentPrefab.OrnamentPrefab.transform.rotation).gameObject;
                ornament.transform.parent = transform;
                spawnedOrnaments.Add(ornament);
            }

            StartCoroutine(ShowOrnaments(spawnedOrnaments));

            // The exclusive upper bound shrinks as parts and PerfectStopCounter grow. With one
            // part and counter 0 the draw is 0 to 3, then clamped to at most 2.
            var sideOrnamentsCount = Mathf.Clamp(Random.Range(0, 5 - partsCount - _gameController.PerfectStopCounter), 0, 2);
            // Mathf.Sign gives 1 at zero, so side ornaments start on the right unless
            // PerfectStopCounter is positive.
            var side = (int) Mathf.Sign(-_gameController.PerfectStopCounter);

            SpawnSideOrnaments(sideOrnamentsCount, side, SideOrnaments);

        }

        public void SpawnBonusSign(int multiplier, int bonusValue)
        {
            // Start side 1 places the sign at the rightmost surviving pile, so the layer must
            // still have piles.
            var bonusGo = SpawnSideOrnaments(1, 1, new[] {BonusScoreSign});
            var go = bonusGo.FirstOrDefault();
            if (go != null)
            {
                var text =
                    $"{TranslationManager.Instance.GetTranslation(TowerBuilderController.TranslationGroup, "bonus")} x{multiplier}\n+{bonusValue} " +
                    $"{TranslationManager.Instance.GetTranslation(TowerBuilderController.TranslationGroup, "points")}";
                // The sign prefab needs a TextMesh among its children.
                var textMesh = go.GetComponentInChildren<TextMesh>();
                textMesh.text = text;
            }
        }

        /// <summary>
        /// Ornaments alternate between the rightmost and leftmost surviving pile, beginning at
        /// startSide. Left ones are mirrored and prefabs may repeat. Requires at least one pile in
        /// _activePiles.
        /// </summary>
        private List<GameObject> SpawnSideOrnaments(int count, int startSide, [NotNull] Ornament[] prefabs)
        {
            var ornaments = new List<GameObject>();
            count = Mathf.Clamp(count, 0, 2);
            for (var i = 0; i < count; i++)
            {
                var ornamentIndex = Random.Range(0, prefabs.Length);
                var ornament = Instantiate(prefabs[ornamentIndex].OrnamentPrefab.gameObject, _activePiles[_activePiles.Count - 1].transform.position, Quaternion.identity);
                if (startSide < 0)
                {
                    var scale = ornament.transform.localScale;
                    scale.x *= -1f;
                    ornament.transform.localScale = scale;
                    ornament.transform.position = _activePiles[0].transform.position;
                }

                // The lift is 40% to 55% of the first pile's sprite rect height.
                var yOffset = Random.Range(_activePiles[0].sprite.rect.height * 0.4f, _activePiles[0].sprite.rect.height * 0.55f);
                var position = ornament.transform.position;
                position.y += yOffset;
                ornament.transform.position = position;
                ornament.transform.parent = transform;
                ornaments.Add(ornament);
                startSide *= -1;
            }

            StartCoroutine(ShowOrnaments(ornaments));

            return ornaments;
        }
         
        private IEnumerator ShowOrnaments(IEnumerable<GameObject> ornaments)
        {
            var renderedOrnaments = new List<SpriteRenderer>();
            foreach (var o in ornaments)
            {
                // Passing true includes inactive renderers, so children enabled later also fade
                // in.
                renderedOrnaments.AddRange(o.GetComponentsInChildren<SpriteRenderer>(true));
            }
            var currentTime = 0f;
            while (currentTime < OrnamentsShowTime)
            {
                currentTime += Time.deltaTime;
                foreach (var spriteRenderer in renderedOrnaments)
                {
                    // Each color is overwritten with white at rising alpha, replacing any prefab
                    // tint. The first step runs inside StartCoroutine, so ornaments begin nearly
                    // transparent.
                    spriteRenderer.color = new Color(1f, 1f, 1f, currentTime / OrnamentsShowTime);
                }

                yield return null;
            }
        }

        private IEnumerator DropPiles(IEnumerable<SpriteRenderer> piles)
        {
            foreach (var pile in piles)
            {
                // Each pile is tweened 10000 units down over PilesDropTime, and the next pile
                // starts PilesDropInterval later.
                pile.transform.DOMoveY(pile.transform.position.y - 10000, PilesDropTime);
                _gameController.DropPileSound.Play();
                yield return new WaitForSeconds(PilesDropInterval);
            }
        }

        private IEnumerator Move(float direction, float speed)
        {
            // Direction becomes a signed velocity: its sign gives the way and speed gives the
            // size.
            direction = Mathf.Sign(direction) * speed;
            Transform measuredPile;
            Transform secondPile;
            float targetPosition;
            float secondTargetPosition;
            float multiplier;
            // The leading pile is the one on the travel side, and its target is that screen edge
            // in world x. The other pile and edge are kept for after a turn.
            if (direction < 0)
            {
                measuredPile = _activePiles[0].transform;
                secondPile = _activePiles.Last().transform;
                // Screen edges are read once, so later camera movement does not change the turn
                // points.
                targetPosition = Camera.main.ViewportToWorldPoint(Vector3.zero).x;
                secondTargetPosition = Camera.main.ViewportToWorldPoint(Vector3.one).x;
                multiplier = -1;
            }
            else
            {
                measuredPile = _activePiles.Last().transform;
                secondPile = _activePiles[0].transform;
                targetPosition = Camera.main.ViewportToWorldPoint(Vector3.one).x;
                secondTargetPosition = Camera.main.ViewportToWorldPoint(Vector3.zero).x;
                multiplier = 1;
            }

            while (true)
            {
                // Movement pauses while the current game is not running, but the coroutine keeps
                // looping.
                if (IslandsManager.Instance.currentGameObject.isRunning)
                {
                    var newPosition = transform.position;
                    newPosition.x += direction * Time.deltaTime;
                    transform.position = newPosition;
                }

                yield return null;

                //without multiplier, the layer would stop moving prematurelly if the both relevant piles are lying exactly at the target position
                if ((measuredPile.position.x - targetPosition) * multiplier > 0)
                {
                    // Once the leading pile passes its edge, the trailing pile becomes the leading
                    // one with the opposite edge as target, and the velocity reverses. This
                    // repeats until Stop ends the coroutine.
                    multiplier = -multiplier;
                    direction = -direction;
                    var tmp = measuredPile;
                    measuredPile = secondPile;
                    secondPile = tmp;
                    var tmpf = targetPosition;
                    targetPosition = secondTargetPosition;
                    secondTargetPosition = tmpf;   
                }
            }
        }
    }
}
