/*
 * Runs a stacking game in which each tap stops the moving top layer and spawns the next one higher
 * up, while a root holding the layers and clouds scrolls downward. Awake caches the starting
 * positions, and RestartGame, called from Start, restores them and resets speed, score streak and
 * layer size. Layers live on a stack whose top is the one the player controls. The game ends when
 * a stop fails or when the top layer drops out below the camera view. A coroutine adds clouds over
 * time, and sky objects are tinted by how far the root has scrolled.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;


namespace Assets.Minigames.Dinosaurs.TowerBuilder2.Scripts
{
    [RequireComponent(typeof(Collider2D))]
    public class TowerBuilderController : MonoBehaviour
    {
        public const string TranslationGroup = "tower_builder_2";

        /// <summary>
        /// This is the parent of every spawned layer and cloud, and it is moved down each frame.
        /// Its negative y drives the sky tint.
        /// </summary>
        public Transform ScrollableRoot;
        [Range(0, 100)]
        public float ScrollSpeedMin;

        /// <summary>
        /// Each layer receives the bounds. Awake swaps them if needed, so LeftBound is always the
        /// one further left.
        /// </summary>
        public Transform LeftBound;
        public Transform RightBound;
        /// <summary>
        /// One point is picked at random for each new layer, and all of them rise by FloorsOffset
        /// after each spawn. The height of SpawnPoints[0] sets the scroll speed.
        /// </summary>
        public Transform[] SpawnPoints;
        public BuildingLayer FloorPrefab;

        public int InitialFloorSize;
        /// <summary>
        /// This is the vertical spacing between layers. It is also the margin the top layer may
        /// fall below the screen before the game is lost.
        /// </summary>
        public float FloorsOffset;
        [Range(0.1f, 500)]
        public float FloorInitSpeed;
        [Range(0, 100)]
        public float FloorOnClickSpeedIncrease;

        public int ScoreBonus = 100;
        public int PerfectClickScoreBonus = 50;

        public Color SkyTargetColor;
        [Range(1, 100000)]
        public float SkyTargetColorHeight;

        public Transform[] SkyObjectsSpawnPoints;
        public Vector2 SkyObjectsSpawnInterval;
        public Vector2 SkyObjectsMovementTime;
        public SpriteRenderer[] SkyObjectsPrefabs;
        /// <summary>
        /// Entries present at Awake survive restarts. Anything appended later is removed in
        /// RestartGame.
        /// </summary>
        public List<SpriteRenderer> SkyObjects = new List<SpriteRenderer>();
        public Color SkyStartColor = Color.white;

        public Text TapToBeginText;

        public AudioSource StopSound;
        public AudioSource DropPileSound;

        private float _currentFloorSpeed;

        /// <summary>
        /// Update and OnMouseDown call Peek on the stack, which throws if it is empty. They rely on
        /// SpawnNewLayer having pushed a layer before isRunning becomes true.
        /// </summary>
        private readonly Stack<BuildingLayer> _spawnedLayers = new Stack<BuildingLayer>();

        private Vector3 _scrolledRootInitPosition;
        private Vector3 _leftBoundInitPosition;
        private Vector3 _rightBoundInitPosition;

        private float _spawnPointsInitHeight;

        private int _initSkyObjectsCount;

        private float _timer;
        /// <summary>
        /// Index 0 holds the original scale and index 1 holds 1.2 times that, which gives the pulse
        /// range.
        /// </summary>
        private Vector3[] _tapToBeginTextScales = new Vector3[2];

        /// <summary>
        /// The count goes up on each perfect stop and drops to 0 on any non-perfect one.
        /// </summary>
        private int _perfectStopCounter;
        public int PerfectStopCounter { get { return _perfectStopCounter; } }


        protected void Awake()
        {
            Utils.SetupCameraForHorizontallCliping(9f/16);

            
            _tapToBeginTextScales[0] = TapToBeginText.transform.localScale;
            _tapToBeginTextScales[1] = _tapToBeginTextScales[0] * 1.2f;
            TapToBeginText.text = TranslationManager.Instance.GetTranslation(TranslationGroup, "tap_to_start");

            _scrolledRootInitPosition = ScrollableRoot.position;
            _rightBoundInitPosition = RightBound.position;
            _leftBoundInitPosition = LeftBound.position;
            _spawnPointsInitHeight = SpawnPoints[0].position.y;

            _initSkyObjectsCount = SkyObjects.Count;

            // The transforms and their cached positions are swapped together, so RestartGame still
            // returns each bound to its own start.
            if (LeftBound.position.x > RightBound.position.x)
            {
                var t = LeftBound;
                LeftBound = RightBound;
                RightBound = t;
                var p = _leftBoundInitPosition;
                _leftBoundInitPosition = _rightBoundInitPosition;
                _rightBoundInitPosition = p;
            }
        }

        protected void Start()
        {
            RestartGame();
        }

        protected void Update()
        {
            foreach(var o in SkyObjects)
            {
                if (o != null)
                    o.color = Color.Lerp(SkyStartColor, SkyTargetColor, Mathf.Clamp01(-ScrollableRoot.position.y / SkyTargetColorHeight));
            }

            if (TapToBeginText.gameObject.activeInHierarchy)
            {
                // The text pulses between the two scales once per second.
                TapToBeginText.transform.localScale = Vector3.Lerp(_tapToBeginTextScales[0], _tapToBeginTextScales[1], (Mathf.Sin(_timer * 2 * Mathf.PI) + 1) / 2);
                _timer += Time.deltaTime;
            }
            

            if (IslandsManager.Instance.currentGameObject.isRunning)
            {
                // The value is 0 when the spawn point is at mid-screen. Mathf.Lerp clamps it, so
                // points below the middle scroll at ScrollSpeedMin. At the top edge (0.5), with
                // ScrollSpeedMin 20 and a speed of 100, the root moves 110 units per second.
                float currentFactor = Camera.main.WorldToViewportPoint(SpawnPoints[0].position).y - 0.5f;
                
                var scrollableRootPosition = ScrollableRoot.position;
                scrollableRootPosition.y -= Mathf.Lerp(ScrollSpeedMin, 2 * _currentFloorSpeed, currentFactor) * Time.deltaTime;
                ScrollableRoot.position = scrollableRootPosition;
                // The game is lost once the bottom of the view is more than FloorsOffset above the
                // newest layer.
                if (Camera.main.ViewportToWorldPoint(Vector3.zero).y > _spawnedLayers.Peek().transform.position.y + FloorsOffset)
                {
                    IslandsManager.Instance.currentGameObject.EndGame(false);
                }
            }
        }

        /// <summary>
        /// This needs the required Collider2D. The first tap starts the game, and later taps stop
        /// the moving layer.
        /// </summary>
        protected void OnMouseDown()
        {
            if (IslandsManager.Instance.currentGameObject.IsOverPauseButton())
                return;

            if (!IslandsManager.Instance.currentGameObject.isGameStarted && !IslandsManager.Instance.currentGameObject.isGamePaused && !IslandsManager.Instance.currentGameObject.isPlayingTutorial)
            {
                IslandsManager.Instance.currentGameObject.StartGame();
                SpawnNewLayer();
                TapToBeginText.gameObject.SetActive(false);
            }
            else if (IslandsManager.Instance.currentGameObject.isRunning)
            {
                bool perfect;
                // Stop reports success and whether the stop was perfect. A failed stop ends the
                // game.
                if (_spawnedLayers.Peek().Stop(out perfect))
                {
                    _currentFloorSpeed += FloorOnClickSpeedIncrease;
                    var score = ScoreBonus;
                    if (perfect)
                    {
                        _perfectStopCounter++;

                        // The bonus starts at the third perfect stop in a row. On the fourth, 150
                        // points are added (100 + 50), while the sign is given 4 and 200.
                        if (_perfectStopCounter >= 3)
                        {
                            score += PerfectClickScoreBonus;
                            _spawnedLayers.Peek().SpawnBonusSign(_perfectStopCounter, _perfectStopCounter * PerfectClickScoreBonus);
                        }
                    }
                    else
                    {
                        _perfectStopCounter = 0;
                    }

                    IslandsManager.Instance.currentGameObject.ChangeScore(score);
                    SpawnNewLayer();
                }
                else
                {
                    IslandsManager.Instance.currentGameObject.EndGame(false);
                }
            }
        }

        private void SpawnNewLayer()
        {
            // The layer spawns at a world spawn point and is then parented to the scrolling root.
            // Initialize receives the negated local x.
            var gameObj = Instantiate(FloorPrefab.gameObject, SpawnPoints[Random.Range(0, SpawnPoints.Length)].position, FloorPrefab.transform.rotation);
            gameObj.transform.parent = ScrollableRoot;
            var buildingLayer = gameObj.GetComponent<BuildingLayer>();
            buildingLayer.Initialize(-gameObj.transform.localPosition.x, _currentFloorSpeed, LeftBound, RightBound, this);
            _spawnedLayers.Push(buildingLayer);
            // All spawn points rise, not just the one used, so the next layer sits one step higher
            // wherever it appears.
            for (var i = 0; i < SpawnPoints.Length; i++)
            {
                var pos = SpawnPoints[i].position;
                pos.y += FloorsOffset;
                SpawnPoints[i].position = pos;
            }
        }

        protected void RestartGame()
        {
            // This also stops the cloud coroutine, so restarts never run two loops.
            StopAllCoroutines();
            _perfectStopCounter = 0;
            _currentFloorSpeed = FloorInitSpeed;
            BuildingLayer.CurrentSize = InitialFloorSize;
            ScrollableRoot.position = _scrolledRootInitPosition;
            RightBound.position = _rightBoundInitPosition;
            LeftBound.position = _leftBoundInitPosition;
            TapToBeginText.gameObject.SetActive(true);

            _spawnedLayers.Clear();
            for (var i = 0; i < SpawnPoints.Length; i++)
            {
                var pos = SpawnPoints[i].position;
                pos.y = _spawnPointsInitHeight;
                SpawnPoints[i].position = pos;
            }

            GetComponentInChildren<Cleaner>().CleanAll();

            // This trims the list back to its Awake length. When nothing was added, the count
            // removed is 0.
            SkyObjects.RemoveRange(_initSkyObjectsCount, SkyObjects.Count - _initSkyObjectsCount);
            StartCoroutine(SpawnClouds());
        }

        private IEnumerator SpawnClouds()
        {
            // The loop runs until StopAllCoroutines in RestartGame. It starts at MaxValue so the
            // first check always passes.
            var lastHeight = float.MaxValue;
            // This is the tallest prefab sprite's rect height. Max throws on an empty prefab
            // array.
            var minHeight = SkyObjectsPrefabs.Max(p => p.sprite.rect.height);
            while (true)
            {
                yield return new WaitForSeconds(Random.Range(SkyObjectsSpawnInterval.x, SkyObjectsSpawnInterval.y));
                if (IslandsManager.Instance.currentGameObject.isRunning)
                {
                    // A cloud spawns only after the root has dropped more than minHeight since the
                    // last one. For example, with the last cloud at -300 and minHeight 200, the
                    // next needs the root below -500.
                    if (ScrollableRoot.position.y + minHeight < lastHeight)
                    {
                        var c = Instantiate(SkyObjectsPrefabs[Random.Range(0, SkyObjectsPrefabs.Length)].gameObject, SkyObjectsSpawnPoints[Random.Range(0, SkyObjectsSpawnPoints.Length)].position, Quaternion.identity);
                        c.transform.parent = ScrollableRoot;
                        // DOTween slides the cloud to a random world X in [-2000, 2000] over a
                        // random duration.
                        c.transform.DOMoveX(Random.Range(-2000f, 2000f), Random.Range(SkyObjectsMovementTime.x, SkyObjectsMovementTime.y));
                        lastHeight = ScrollableRoot.position.y;
                    }
                }
            }
        }
    }
}
