/*
 * Player-controlled chameleon that aims its tongue at a tapped point or an enemy and animates it
 * out and back. Shot rotates toward the target, sizes the tongue to reach it and starts the
 * animation. Update then stretches the tongue in a first phase, catches the target at full
 * extension, and retracts it, destroying the caught enemy at the end. OnHit, called by an enemy
 * whose attack ends, costs a life, or remaining time in timed games.
 */
using UnityEngine;

public class HC_Chameleon : MonoBehaviour {

    public HC_EnemyManager EnemyManager;
    public int MaxLifes = 1;
    public AudioSource CatchSound;
    public AudioSource DamageSound;

    private GameObject mTounge;
    private SpriteRenderer mToungeRenderer;
    private float mToungeDesiredScaleX = 1;
    private Animator mBodyAnimator;
    private Animator mAnimator;
    private bool mToungeAnim = false;
    private float mToungeAnimTime = 0;
    /// <summary>
    /// This sets the phase timing: extension lasts half of this value, and retraction lasts the
    /// full value. Shot sets 0.2 for every new shot, and a catch replaces it with a value that
    /// grows with tongue length.
    /// </summary>
    private float mHalfToungeAnimDuaration = 0.2f;
    private bool mToungeAnimFirstphase = true;
    private int mCurrentLifes = 1;
    private HC_Enemy mToungeTarget = null;
    private Quaternion mStartRotation;

    // Use this for initialization
    void Start () {
        // Scene objects are looked up by name, so objects with these exact names must exist.
        mTounge = GameObject.Find("chameleon_tongue");
        mBodyAnimator = GameObject.Find("chameleon_body").GetComponent<Animator>();
        mToungeRenderer = mTounge.GetComponent<SpriteRenderer>();
        mAnimator = GetComponent<Animator>();

        mCurrentLifes = MaxLifes;
        mStartRotation = transform.rotation;

        // Puts the chameleon in view: 45% up the camera's viewport, shifted sideways with the aspect ratio.
        Vector3 cameraViewPort = Camera.main.ViewportToWorldPoint(Vector3.up * 0.45f);
        transform.parent.position = transform.parent.position.SetX(cameraViewPort.x + 30 * Camera.main.aspect * Camera.main.aspect);
        transform.parent.position = transform.parent.position.SetY(cameraViewPort.y);
        // The game root is scaled with the aspect ratio but never below 0.85; a 16:9 screen gives
        // 1.0, while 4:3 would give 0.75 and is raised to 0.85.
        GameObject.Find("game_root").transform.localScale = Vector3.one * Mathf.Max(Camera.main.aspect * 9.0f / 16.0f, 0.85f);

        ReInit();
    }

    private void ReInit()
    {
        mCurrentLifes = MaxLifes;
        mToungeDesiredScaleX = 1;
        mToungeAnim = false;
        mHalfToungeAnimDuaration = 1.0f;
        mToungeAnimTime = 0;
        mToungeAnimFirstphase = true;
        mToungeTarget = null;
        mAnimator.SetBool("MouthOpen", false);
        mBodyAnimator.SetFloat("Speed", 1);
        // An x scale of 0.05 is the tongue's retracted length, used as the start and end point of
        // every shot.
        mTounge.transform.localScale = mTounge.transform.localScale.SetX(0.05f);
        transform.rotation = mStartRotation;
        EnemyManager.ReInit();
    }

    private void RestartGame()
    {
        ReInit();
    }

	// Update is called once per frame
	void Update () {
        var game = IslandsManager.Instance.currentGame;
        if (game.isRunning && mToungeAnim)
        {
            mToungeAnimTime += Time.deltaTime;
            if (mToungeAnimFirstphase)
            {
                // The extension phase runs for half of mHalfToungeAnimDuaration, so a fresh shot
                // with 0.2 stretches out in 0.1 seconds.
                float t = (mToungeAnimTime / (mHalfToungeAnimDuaration * 0.5f));
                mTounge.transform.localScale = new Vector3(Utils.Interpolate(0.05f, mToungeDesiredScaleX, t, Utils.InterpolationFunction.Linear), mTounge.transform.localScale.y, mTounge.transform.localScale.z);
                if (t >= 1)
                {
                    mToungeAnimTime = 0;
                    mTounge.transform.localScale = new Vector3(mToungeDesiredScaleX, mTounge.transform.localScale.y, mTounge.transform.localScale.z);
                    mToungeAnimFirstphase = false;

                    if (mToungeTarget != null)
                    {
                        // A longer tongue pulls a catch back more slowly: a scale of 3 gives 0.65
                        // * 3 = 1.95 seconds of retraction. A miss keeps 0.2.
                        mHalfToungeAnimDuaration = 0.65f * mToungeDesiredScaleX;
                        EnemyManager.CatchEnemy(mToungeTarget);
                        CatchSound.Play();
                    }
                }
            }
            else
            {
                float t = mToungeAnimTime / mHalfToungeAnimDuaration;
                mTounge.transform.localScale = new Vector3(Utils.Interpolate(mToungeDesiredScaleX, 0.05f, t, Utils.InterpolationFunction.Linear), mTounge.transform.localScale.y, mTounge.transform.localScale.z);
                if (t >= 1)
                {
                    // The shot ends here, with the mouth closing and any caught enemy destroyed.
                    // The true flag separates this from the false used when an attacking enemy
                    // dies.
                    mToungeAnim = false;
                    mAnimator.SetBool("MouthOpen", false);

                    if (mToungeTarget != null)
                    {
                        EnemyManager.DestroyEnemy(mToungeTarget, true);
                        mToungeTarget = null;
                    }
                }
            }
        }
	}

    internal void OnHit(HC_Enemy hC_Enemy)
    {
        DamageSound.Play();
        // Untimed games count lives and end as a loss at zero. Timed games instead pass the
        // enemy's time penalty to ChangeRemainingTime.
        if (!IslandsManager.Instance.currentGame.timed)
        {
            mCurrentLifes--;
            if (mCurrentLifes <= 0)
            {
                IslandsManager.Instance.currentGameObject.EndGame(false);
            }
        }
        else
        {
            IslandsManager.Instance.currentGameObject.ChangeRemainingTime(hC_Enemy.TimePenatlyAfterAttack, hC_Enemy.TimePenatlyAfterAttack != 0, 1);
        }
        SpriteRenderer backDrop = transform.parent.gameObject.GetComponent<SpriteRenderer>();
        if (hC_Enemy.DieAfterAttack)
        {
            EnemyManager.DestroyEnemy(hC_Enemy, false);
        }
    }

    public void Shot()
    {
        Vector3 target = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector3 dir = target - mTounge.transform.position;
        // The ray only tests colliders on the "Ignore Raycast" layer. A hit without an HC_Enemy
        // component gives null and is treated like a miss.
        RaycastHit2D hit = Physics2D.Raycast(mTounge.transform.position, dir, Mathf.Infinity, 1 << LayerMask.NameToLayer("Ignore Raycast"));
        if (hit.collider != null)
        {
            Shot(hit.collider.gameObject.GetComponent<HC_Enemy>());
        }
        else
        {
            Shot(null);
        }
    }

    public void Shot(HC_Enemy enemy)
    {
        // A new shot is ignored while a tongue animation is running, the mouth is open, or layer 0
        // is mid-transition.
        if (!mToungeAnim && !mAnimator.GetBool("MouthOpen") && !mAnimator.IsInTransition(0))
        {
            mToungeTarget = enemy;
            Vector3 target;
            if (enemy == null)
            {
                target = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            }
            else
            {
                target = enemy.transform.position;
            }
            Vector3 source = transform.position;

            float dy = target.y - source.y;
            float dx = target.x - source.x;
            // The angle from the chameleon to the target is offset by 4 degrees. Targets beyond
            // plus or minus 100 degrees are refused, so a point straight up (86) is accepted and
            // one straight left (176) is not.
            float rot_z = Mathf.Atan2(dy, dx) * Mathf.Rad2Deg - 4;
            
            if(rot_z < -100 || rot_z > 100)
            {
                return;
            }
            
            transform.localRotation = Quaternion.AngleAxis(rot_z, Vector3.forward); //face the mouse

            float dist = Vector3.Distance(source, target);
            // The tongue's x scale is the target distance divided by the sprite's width; a
            // distance of 6 with a width of 2 gives a scale of 3.
            mToungeDesiredScaleX = dist / mTounge.GetComponent<SpriteRenderer>().sprite.bounds.size.x;

            mAnimator.Play("cham_shot");
            mAnimator.SetBool("MouthOpen", true);
            mToungeAnim = true;
            mToungeAnimTime = 0;
            mHalfToungeAnimDuaration = 0.2f;
            mToungeAnimFirstphase = true;
            // The body animation runs at the star count, but never slower than normal speed.
            mBodyAnimator.SetFloat("Speed", Mathf.Max(1, IslandsManager.Instance.currentGameObject.GetStars()));
        }
    }

    private void ContinueGame(Minigame.ContinueGameParam param)
    {
        mAnimator.enabled = true;
        // The continuation grants 10 seconds through the shared parameter object and restarts the
        // animator.
        param.TimeBonus = 10;
    }

    public Vector3 GetToungeEndPosition()
    {
        // Divides the rendered width by the tongue's x scale to get its length along its own right
        // axis, then maps that point to world space as the tongue tip.
        return mToungeRenderer.transform.TransformPoint(mToungeRenderer.bounds.size.x * Vector3.right / mToungeRenderer.transform.localScale.x);
    }
}
