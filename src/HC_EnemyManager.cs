/*
 * Spawns enemies at the right edge of the orthographic main camera at a rate set by difficulty,
 * and drives each one through a private controller until it is caught, reaches its target or is
 * removed. Start builds the weighted spawner and five vertical bands, then ReInit resets the
 * round's clock, speed and rate. While the current game runs, each Update advances the clock,
 * spawns when due, updates the controllers, and removes those marked ForDelete after the loop.
 * Looping enemy sounds are shared per clip in mAudio, and the floating time and score labels are
 * pooled in mInfosObjects.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HC_EnemyManager : MonoBehaviour
{

    #region publics

    /// <summary>
    /// SpawnEnemies does not spawn while mCurrentEnemies holds this many controllers or more.
    /// </summary>
    public int MaxEnemyCount = 1;
    /// <summary>
    /// ReInit scales this by difficulty and screen aspect into mCurrentEnemiesPerSecond.
    /// </summary>
    public float EnemiesPerSecond = .5f;
    public List<HC_EnemyData> Enemies = new List<HC_EnemyData>();

    public HC_Chameleon Target;

    public HC_TimerAnimation TimeAnimPrefab;

    #endregion

    #region privates
    //spawner
    private PerfectRandom<HC_EnemyData> mEnemiesSpawner = new PerfectRandom<HC_EnemyData>();

    /// <summary>
    /// Holds the controllers of live enemies; an entry leaves when DestroyEnemy removes it or when
    /// Update collects it as ForDelete.
    /// </summary>
    private List<EnemyController> mCurrentEnemies = new List<EnemyController>();
    /// <summary>
    /// Collects ForDelete controllers during the Update foreach so they are removed after it ends,
    /// because removing inside the foreach would break the enumerator.
    /// </summary>
    private List<EnemyController> mGabrage = new List<EnemyController>();

    /// <summary>
    /// Label pool: ShowInfo reuses any inactive entry before it creates a new one.
    /// </summary>
    private List<HC_TimerAnimation> mInfosObjects = new List<HC_TimerAnimation>();

    /// <summary>
    /// Each new enemy's BaseSpeed is multiplied by this value. Controllers copy it when they are
    /// built, so later growth affects only enemies spawned afterwards.
    /// </summary>
    private float mGlobalSpeedModifier = 1;
    /// <summary>
    /// Index of the band the next spawn uses; it wraps to 0 with a reshuffle after the last band.
    /// </summary>
    private int mCurrentVerticalRange;
    private float mVerticalStep;
    /// <summary>
    /// Band heights as fractions of orthographicSize: 0.24, 0.48, 0.72, 0.96 and 1.2, in shuffled
    /// order.
    /// </summary>
    private List<float> mVerticalRanges = new List<float>(5);

    //timer
    private float mCurrentTime;
    /// <summary>
    /// Spawning becomes allowed once mCurrentTime reaches this value.
    /// </summary>
    private float mNextSpawnTime;

    //difficulti
    private float mCurrentEnemiesPerSecond;

    /// <summary>
    /// Running state seen on the previous frame; Update compares it with the current state to
    /// detect pauses and resumes.
    /// </summary>
    private bool mInternalIsRunning = true;
    /// <summary>
    /// One looping AudioSource per enemy clip, created on first use and shared by every enemy with
    /// that clip.
    /// </summary>
    private Dictionary<AudioClip, AudioSource> mAudio = new Dictionary<AudioClip, AudioSource>();
    #endregion


    private void Start()
    {
        foreach (var item in Enemies)
        {
            // Registers each template with the spawner, passing its ChanceToSpawn value along with
            // it.
            mEnemiesSpawner.AddElement(item, item.ChanceToSpawn);
        }

        int ranges = 5;

        // 1.2 / 5 = 0.24, so the loop below yields 0.24, 0.48, 0.72, 0.96 and 1.2.
        mVerticalStep = 1.2f / ranges;

        for (int i = 1; i <= ranges; i++)
        {
            mVerticalRanges.Add(mVerticalStep * i);
        }

        ReInit();
    }

    /// <summary>
    /// Resets a round: destroys live enemies without changing their sounds, hides all labels,
    /// reshuffles the bands, and recomputes speed and spawn rate. It can be called again to
    /// restart.
    /// </summary>
    internal void ReInit()
    {
        foreach (var enemy in mCurrentEnemies)
        {
            enemy.ControlledObject.enabled = true;
            InternalDestory(enemy, false);
        }
        mCurrentEnemies.Clear();

        mInfosObjects.ForEach(i => i.gameObject.SetActive(false));

        mVerticalRanges.Shuffle();
        mCurrentVerticalRange = 0;

        // The clock restarts at 0, so the first spawn comes after two seconds of running game
        // time.
        mNextSpawnTime = 2;
        mGlobalSpeedModifier = 1;

        mCurrentTime = 0.0f;

        // At 16:9 (aspect 1.778) the product is 1, so aspectFix is 1. At 4:3 (1.333) the product
        // is 0.75, so aspectFix is 1 - 0.25 * 0.5 = 0.875, and a narrower screen spawns less
        // often.
        float aspectFix = 1 - ((1 - (Camera.main.aspect * 9.0f / 16.0f)) * 0.5f);

        // Replaces the 1 set above with the value GetDifficultyLerp returns for the bounds 0.5 and
        // 1.5.
        mGlobalSpeedModifier = IslandsManager.Instance.currentGameObject.GetDifficultyLerp(.5f, 1.5f);

        mCurrentEnemiesPerSecond = EnemiesPerSecond * IslandsManager.Instance.currentGameObject.GetDifficultyLerp(.8f, 1.2f) * aspectFix;


    }

    private void SpawnEnemies()
    {
        // At most one enemy spawns per frame.
        if (mCurrentEnemies.Count < MaxEnemyCount && mNextSpawnTime <= mCurrentTime)
        {
            // For an orthographic camera, half the view width is orthographicSize times aspect, so
            // this is the right edge in world X.
            float cameraRight = Camera.main.transform.position.x + Camera.main.orthographicSize * Camera.main.aspect;

            HC_EnemyData sp = mEnemiesSpawner.GetNext();

            var go = Instantiate(sp.EnemyPrefab.gameObject);
            var enemy = go.GetComponent<HC_Enemy>();
            enemy.Chameleon = Target;

            // Setting transform.parent keeps world scale, so the prefab's local scale is applied
            // again afterwards.
            go.transform.parent = transform.parent;
            go.transform.localScale = sp.EnemyPrefab.gameObject.transform.localScale;

            // Height is (band + 0.4) * orthographicSize. For example, band 0.48 with size 5 gives
            // y = 4.4.
            Vector3 position = Vector3.right * cameraRight + Vector3.up * (UnityEngine.Random.Range(mVerticalRanges[mCurrentVerticalRange], mVerticalRanges[mCurrentVerticalRange]) + 0.4f) * Camera.main.orthographicSize;

            // The controller only stores the spawn point; the object is placed there by the
            // controller's first Update.
            var ctrl = new EnemyController(enemy, Target, position, sp, mGlobalSpeedModifier);

            mCurrentEnemies.Add(ctrl);

            // With rate 0.5 and 0 stars the delay is 0.9 to 1.1 divided by 0.5, which is 1.8 to
            // 2.2 s. With 1 star the divisor becomes 2.0, so the delay is about 0.5 s.
            mNextSpawnTime = mCurrentTime + UnityEngine.Random.Range(.9f, 1.1f) / (mCurrentEnemiesPerSecond + (1.5f * IslandsManager.Instance.currentGameObject.GetStars()));

            mCurrentVerticalRange++;

            if (enemy.EnemySound != null)
            {
                AudioSource meow;

                // The first enemy with this clip creates a looping source on this object and
                // registers it with the current game using ManagedItemBehaviour.Stop.
                if (!mAudio.TryGetValue(enemy.EnemySound, out meow))
                {
                    meow = gameObject.AddComponent<AudioSource>();
                    meow.playOnAwake = false;
                    meow.loop = true;
                    meow.clip = enemy.EnemySound;

                    IslandsManager.Instance.currentGameObject.RegisterManagedItem(meow, Minigame.ManagedItemBehaviour.Stop);
                    mAudio[enemy.EnemySound] = meow;
                }

                // The play call is skipped while the source is already playing, so enemies that
                // share a clip do not restart the loop.
                if (!meow.isPlaying)
                {
                    meow.Play();
                }
            }

            // After all five bands are used, they are reshuffled, so every group of five spawns
            // uses each band once.
            if (mCurrentVerticalRange >= mVerticalRanges.Count)
            {
                mCurrentVerticalRange = 0;
                mVerticalRanges.Shuffle();
            }
        }
    }

    /// <summary>
    /// The controller leaves the list at once, so a second call for the same enemy does nothing.
    /// With changeScore, the enemy's points are added and it is destroyed immediately. Without it,
    /// a time penalty label may appear and the enemy shrinks to zero before it is destroyed.
    /// </summary>
    internal void DestroyEnemy(HC_Enemy enemy, bool changeScore = true)
    {
        var controller = mCurrentEnemies.Find(ec => ec.ControlledObject == enemy);

        if (controller != null)
        {
            mCurrentEnemies.Remove(controller);
            if (changeScore)
            {
                IslandsManager.Instance.currentGameObject.ChangeScore(enemy.PointValueOnCatch);
                InternalDestory(controller, true);
            }
            else
            {
                if (enemy.TimePenatlyAfterAttack != 0)
                {
                    ShowInfo(-enemy.TimePenatlyAfterAttack, 0, enemy.transform.position);
                }

                // It waits 0.1 s, then shrinks over 0.25 s. The controller is already out of the
                // list by then, so InternalDestory stops the clip if no remaining enemy uses it.
                controller.ControlledObject.gameObject.transform.DOScale(0, .25f).OnComplete(() => InternalDestory(controller)).SetDelay(.1f);
            }
        }
    }

    private void InternalDestory(EnemyController enemy, bool updateSounds = true)
    {
        // The loop for a clip stops only when no other enemy still in the list uses it.
        if (updateSounds && enemy.ControlledObject.EnemySound != null && mAudio.ContainsKey(enemy.ControlledObject.EnemySound))
        {
            // Excluding the controller itself makes the count correct whether or not it is still
            // in mCurrentEnemies, as in Update, where it is removed only after this runs.
            int c = mCurrentEnemies.Count(g => g != enemy && g.ControlledObject.EnemySound == enemy.ControlledObject.EnemySound);
            if (c < 1)
            {
                mAudio[enemy.ControlledObject.EnemySound].Stop();
            }
        }

        // Only the GameObject is destroyed; each caller removes the controller from
        // mCurrentEnemies itself.
        Destroy(enemy.ControlledObject.gameObject);
    }

    /// <summary>
    /// Dying makes the controller pin the enemy to the tongue end each frame. The enemy stays in
    /// mCurrentEnemies until DestroyEnemy removes it.
    /// </summary>
    internal void CatchEnemy(HC_Enemy enemy)
    {
        var controller = mCurrentEnemies.Find(ec => ec.ControlledObject == enemy);

        if (controller != null)
        {
            controller.ChangeState(EnemyController.EnemyState.Dying);
            // If the enemy has a ParticlesAutoDestructor child, its DeatachParticleSystem is
            // called.
            if (controller.ControlledObject.GetComponentInChildren<ParticlesAutoDestructor>() != null)
            {
                var particles = controller.ControlledObject.GetComponentInChildren<ParticlesAutoDestructor>();
                particles.DeatachParticleSystem();
            }
            if (IslandsManager.Instance.currentGame.timed)
            {
                if (enemy.TimeBonusOnCatch != 0)
                {
                    // In timed games, a nonzero bonus is passed negated to ChangeRemainingTime.
                    IslandsManager.Instance.currentGameObject.ChangeRemainingTime(-enemy.TimeBonusOnCatch, false, 1);
                }
            }

            ShowInfo(enemy.TimeBonusOnCatch, enemy.PointValueOnCatch, enemy.transform.position);
        }
    }

    internal void TimerAnimEnd(HC_TimerAnimation hC_TimerAnimation)
    {
        hC_TimerAnimation.gameObject.SetActive(false);
    }

    /// <summary>
    /// Labels are hidden again by TimerAnimEnd when their animation ends. A nonzero time shows time
    /// and points; zero time shows points only.
    /// </summary>
    private void ShowInfo(float time, int points, Vector3 position)
    {
        var label = mInfosObjects.Find(t => !t.gameObject.activeSelf);
        if (label == null)
        {
            label = Instantiate(TimeAnimPrefab.gameObject, position, Quaternion.identity).GetComponent<HC_TimerAnimation>();
            label.Manager = this;
            mInfosObjects.Add(label);
        }

        label.gameObject.SetActive(true);

        if (time != 0)
        {
            label.SetTime(time, points);
        }
        else
        {
            label.SetPoints(points);
        }

        label.transform.position = position;
    }

    private void Update()
    {
        bool isGameRunning = IslandsManager.Instance.currentGame.isRunning;

        // When the game pauses or resumes, every live enemy object is hidden or shown to match.
        if (mInternalIsRunning != isGameRunning)
        {
            OnIsRunningChanged(isGameRunning);
        }

        if (isGameRunning)
        {
            mCurrentTime += Time.deltaTime;

            // With 2 stars the modifier grows by 0.011 per second.
            mGlobalSpeedModifier += IslandsManager.Instance.currentGameObject.GetStars() * 0.0055f * Time.deltaTime;

            SpawnEnemies();

            foreach (var enemy in mCurrentEnemies)
            {
                if (enemy.State != EnemyController.EnemyState.ForDelete)
                {
                    enemy.Update();
                }
                else
                {
                    // The controller is destroyed here, but it is removed from the list only after
                    // the loop.
                    InternalDestory(enemy, true);
                    mGabrage.Add(enemy);
                }
            }

            if (mGabrage.Count > 0)
            {
                foreach (var go in mGabrage)
                {
                    mCurrentEnemies.Remove(go);
                }
                mGabrage.Clear();
            }
        }

        mInternalIsRunning = isGameRunning;
    }

    private void OnIsRunningChanged(bool isRunning)
    {
        foreach (var enemy in mCurrentEnemies)
        {
            enemy.ControlledObject.gameObject.SetActive(isRunning);
        }
    }

    /// <summary>
    /// Plain controller whose state starts at Moving, the default enum value. Progress runs from 0
    /// to 1 at mSpeed per second, moving the enemy from its spawn point to its target.
    /// </summary>
    private class EnemyController
    {
        internal readonly HC_Enemy ControlledObject;
        internal readonly HC_Chameleon Target;

        private float mSpeed;

        private Vector3 mStartPosition;
        private Vector3 mTargetPosition;

        private MovementType mMoveType;
        private Vector2 mVerticalBias;

        private float mProgress = 0;

        private HC_EnemyData mTemplate;
        private EnemyState mState;

        private bool mAgressive;

        public EnemyController(HC_Enemy ControlledObject, HC_Chameleon Target, Vector3 Position, HC_EnemyData Template, float DifficultyModifier)
        {
            this.ControlledObject = ControlledObject;
            this.Target = Target;
            mStartPosition = Position;
            mTemplate = Template;

            mSpeed = mTemplate.BaseSpeed * DifficultyModifier;
            mMoveType = mTemplate.MoveType;
            mVerticalBias = mTemplate.VerticalBias;

            // Whether the enemy attacks is decided once, at spawn, from its ChanceToAttack.
            mAgressive = UnityEngine.Random.value < ControlledObject.ChanceToAttack;

            if (mAgressive)
            {
                // The ray starts at the spawn X with a random Y of 100 to 500, points left, and
                // hits only the "Water" layer; the hit point becomes the target.
                RaycastHit2D rh = Physics2D.Raycast(mStartPosition.SetY(UnityEngine.Random.Range(100, 500)), Vector3.left, float.PositiveInfinity, 1 << LayerMask.NameToLayer("Water"));

                if (rh.collider)
                {
                    mTargetPosition = rh.point;
                }
                else
                {
                    // With no hit, the target falls back to 206 units right of the chameleon and 0
                    // to 100 units lower.
                    mTargetPosition = Target.transform.position + Vector3.right * 206 + Vector3.down * UnityEngine.Random.Range(0f, 100f);
                }
                mTargetPosition = mTargetPosition.SetX(mTargetPosition.x + UnityEngine.Random.Range(-30f, 0f));
            }
            else
            {
                // A non-aggressive enemy flies level to x = -200 and is then marked ForDelete.
                mTargetPosition = mStartPosition.SetX(-200);
            }
        }

        public EnemyState State
        {
            get
            {
                return mState;
            }
        }

        public void Update()
        {
            switch (mState)
            {
                case EnemyState.Moving:
                    {
                        // For example, speed 0.5 adds 0.5 per second, so the trip takes 2 s.
                        mProgress = Mathf.Min(1, mProgress + (mSpeed * Time.deltaTime));

                        if (mProgress < 1)
                        {
                            if (mMoveType == MovementType.Eliptic)
                            {
                                ControlledObject.transform.position = Utils.InterpolateEliptic(mStartPosition, mTargetPosition, mProgress, mVerticalBias.x);
                            }
                            else
                            {
                                // The MovementType value is cast to Utils.InterpolationFunction,
                                // so its numeric values must match that enum's.
                                ControlledObject.transform.position = mStartPosition.Interpolate(mTargetPosition, mProgress, (Utils.InterpolationFunction)mMoveType);

                                if (mVerticalBias.x != 0)
                                {
                                    int iter = Mathf.RoundToInt(mVerticalBias.y);
                                    iter = 2 * iter / 2;
                                    // Y becomes the target Y plus a sine of amplitude
                                    // VerticalBias.x. Over progress 0 to 1 it makes iter
                                    // half-waves, so VerticalBias.y = 2 gives one full wave.
                                    float posy = (Mathf.Sin(mProgress * iter * Mathf.PI)) * mVerticalBias.x;
                                    ControlledObject.transform.position = new Vector3(ControlledObject.transform.position.x, mTargetPosition.y + posy, ControlledObject.transform.position.z);
                                }
                            }
                        }
                        else
                        {
                            mProgress = 1;
                            ControlledObject.transform.position = mTargetPosition;
                            // Attacking leaves the enemy parked at the target, since Update has no
                            // case for it. ForDelete is collected by the manager's Update.
                            ChangeState(mAgressive ? EnemyState.Attacking : EnemyState.ForDelete);
                        }
                        break;
                    }
                case EnemyState.Dying:
                    {
                        // Each frame, a caught enemy follows the chameleon's tongue end.
                        ControlledObject.transform.position = ControlledObject.Chameleon.GetToungeEndPosition();
                        break;
                    }
            }
        }

        /// <summary>
        /// Only Attacking has a side effect: it plays "attack" on the enemy's Animator.
        /// </summary>
        internal void ChangeState(EnemyState enemyState)
        {
            mState = enemyState;

            switch (mState)
            {
                case EnemyState.Attacking:
                    {
                        ControlledObject.GetComponent<Animator>().Play("attack");
                    }
                    break;
            }
        }

        public enum EnemyState
        {
            Moving,
            Attacking,
            Dying,
            ForDelete
        }
    }

    [Serializable]
    public class HC_EnemyData
    {
        public HC_Enemy EnemyPrefab;
        public float BaseSpeed = 5;
        /// <summary>
        /// Passed to the spawner alongside the template in Start.
        /// </summary>
        public int ChanceToSpawn = 1;
        public MovementType MoveType = MovementType.SmoothSteps;
        /// <summary>
        /// X is the sine amplitude, or the value passed to InterpolateEliptic; Y, rounded, is the
        /// number of sine half-waves.
        /// </summary>
        public Vector2 VerticalBias = new Vector2(0, 0);
    }

    /// <summary>
    /// Every value except Eliptic is cast to Utils.InterpolationFunction by the controller.
    /// </summary>
    public enum MovementType
    {
        SpeedUp = 1,
        SmoothSteps = 3,
        SlowDown = 4,
        Eliptic = 5,
    }
}
