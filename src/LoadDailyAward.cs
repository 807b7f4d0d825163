/*
 * Runs a hanging pull-chain button that opens the daily award machine: the button swings with
 * device tilt, and when dragged far enough it drops the award panel with a bounce tween. Update
 * applies tilt forces, releases the button's physics once Machine.instance exists, follows drags
 * through MoveChain, and keeps the awards and canvas positioned relative to this object.
 * PointerDown, MoveChain and PointerUp share startY and the touching, moving and dropping flags,
 * and OnMachineDismissed tweens everything back. CheckNotification also drops the panel on start
 * or resume when a daily reward is due.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadDailyAward : MonoBehaviour
{
    public static LoadDailyAward instance { get; private set; }
    bool loaded;
    bool touchingChain = false;
    bool chainMoving = false;
    bool dailyAwardsMoving = false;
    bool dailyAwardsDropping = false;
    bool dailyAwardsDown = false;
    public Vector3 startPos = new Vector3(-250,15,0);
    public string sceneName = "daily_awards";
    public GameObject uiBlocker;
    float droppingAwardsTimer = 2f;
    GameObject button;
    GameObject dailyAwards;
    float startY;

    void Awake()
    {
        instance = this;
        // The button starts upside down and kinematic, so it stays at startPos until Update turns
        // physics on.
        button = transform.FindChild("Button").gameObject;
        button.transform.localPosition = startPos;
        button.transform.localEulerAngles = new Vector3(0f,0f,180f);
        button.GetComponent<Rigidbody2D>().isKinematic = true;
    }

    public IEnumerator Start()
    {
        transform.parent.position = new Vector3(400, transform.parent.position.y, 0);
        dailyAwards = GameObject.Find("DailyAwardsMasterObject");
        dailyAwards.transform.FindChild("canvas").GetComponent<Canvas>().worldCamera = Camera.main;
        
        // wait one frame so Screen.width and Screen.height have correct values.
        yield return new WaitForEndOfFrame();
        
        CheckNotification();
        
    }

    void CheckNotification()
    {
        // The flag is cleared as soon as it is read, so each notification shows the award at most
        // once.
        if (NotificationsManager.Instance.ShowDailyAward)
        {
            NotificationsManager.Instance.ShowDailyAward = false;
            
            var playerManager = PlayerManager.Instance;
            // With internet time, IsDailyRewardAvailable decides; without it,
            // IsDailyRewardPossible decides.
            if ((playerManager.HasInternetTime && playerManager.IsDailyRewardAvailable) ||
                (!playerManager.HasInternetTime && playerManager.IsDailyRewardPossible))
            {
                ShowDailyAward();
            }
        }
    }

    public void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            CheckNotification();   
        }
    }

    public void Update()
    {
        if (!dailyAwardsDropping)
        {
            // Squaring drops the sign, so each branch restores it: a tilt of 0.2 pushes right with
            // 400, and a tilt of -0.2 pushes left with 400.
            if (Input.acceleration.x > 0)
                button.GetComponent<Rigidbody2D>().AddForce(new Vector2(Mathf.Pow(Input.acceleration.x * 100, 2), 0));
            else
                button.GetComponent<Rigidbody2D>().AddForce(new Vector2(-Mathf.Pow(Input.acceleration.x * 100, 2), 0));
        }
        // The parent is held at x 380 on every frame, overriding the 400 set in Start.
        if (transform.parent.position.x != 380)
        {
            transform.parent.position = new Vector3(380, transform.parent.position.y, 0);
        }
        // Machine.instance is first seen on one frame and physics is released on a later one;
        // releasing also plays the sound and hands uiBlocker to the Machine.
        if (!loaded && Machine.instance)
        {
            loaded = true;
        }else if (loaded && button.GetComponent<Rigidbody2D>().isKinematic)
        {
            if (PlayerManager.Instance.ShouldPlaySounds)
            {
                GetComponent<AudioSource>().Play();
            }
            button.GetComponent<Rigidbody2D>().isKinematic = false;
            Machine.instance.uiBlocker = uiBlocker;
        }
        if (touchingChain)
        {
            MoveChain();
        }

        // Reaching zero ends a return tween; while dailyAwardsMoving is set, the snap to zero
        // below is skipped so that tweens can run.
        if (transform.localPosition == Vector3.zero)
            dailyAwardsMoving = false;
        if (!touchingChain && !dailyAwardsDropping && dailyAwards != null && !dailyAwardsMoving)
        {
            transform.localPosition = Vector3.zero;
            // The blocker darkens with height: at world y 700 the alpha clamps to 0.75, at 860 it
            // is 0.5, and at 1020 or above it is 0.
            uiBlocker.GetComponent<Image>().color = new Color(0,0,0,Mathf.Clamp(1 - (transform.position.y - 400 - 300)/320,0,0.75f));
        }
        if (dailyAwards != null)
        {
            // The offset slides from 685 at aspect 0.75 to 720 at aspect 0.5625, and Lerp clamps
            // its factor outside that range.
            float heightToMove = Mathf.Lerp(685f, 720f, (0.75f - Camera.main.aspect) / (0.75f - 0.5625f));
            dailyAwards.transform.FindChild("awards").position = new Vector3(0f, transform.position.y + heightToMove, 0f);
            dailyAwards.transform.FindChild("canvas").position = new Vector3(0f, transform.position.y + heightToMove,0f);
        }
        // Once the machine has appeared, a 2-second countdown calls ChangeState(false) once;
        // dailyAwardsDown blocks repeats, and the timer is reset for the next drop.
        if (dailyAwardsDropping && Machine.instance.state == Machine.State.Appeared && !dailyAwardsDown)
        {
            if (droppingAwardsTimer > 0)
                droppingAwardsTimer -= Time.deltaTime;
            else
            {
                Machine.instance.ChangeState(false);
                dailyAwardsDown = true;
                droppingAwardsTimer = 2f;
            }
        }
    }

    public void OnClick()
    {
        uiBlocker.SetActive(true);
    }


    public void MoveChain()
    {
        Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector2 buttonVelocity = (mousePos - button.transform.position);
        // height grows as the pointer is dragged down from the startY that PointerDown recorded.
        float height = startY - mousePos.y;
        if (buttonVelocity.x < -100)
        {
            buttonVelocity = new Vector3(-100,buttonVelocity.y,0);
        }
        // Under 20 units the panel stays at zero and the machine blocker is hidden. From 20 to 300
        // the panel follows the drag, so with startY 500 and the pointer at 350 it moves to -150.
        // At 300 or more the award drops.
        if (height < 20 && !dailyAwardsDropping)
        {
            Machine.instance.uiBlocker.SetActive(false);
            chainMoving = false;
            transform.localPosition = Vector3.zero;
        }
        else if (height<300 && !dailyAwardsDropping)
        {
            Machine.instance.uiBlocker.SetActive(true);
            chainMoving = true;
            dailyAwardsMoving = true;
            uiBlocker.GetComponent<Image>().color = new Color(0,0,0, Mathf.Clamp(1 - (transform.position.y - 400 - 300)/320,0,0.75f));
        }
        else
        {
            if (!dailyAwardsDropping)
            {
                ShowDailyAward();
            }
        }
        if (!dailyAwardsDropping)
        {
            if (button.GetComponent<Rigidbody2D>().velocity.x > -50 ||
                button.GetComponent<Rigidbody2D>().velocity.x < 50)
                button.GetComponent<Rigidbody2D>().AddForce(buttonVelocity * 100);
        }
        if (chainMoving && !dailyAwardsDropping)
        {
            transform.localPosition = new Vector2(transform.localPosition.x, -height);
            button.GetComponent<Rigidbody2D>().AddForce(new Vector2(0,-100),ForceMode2D.Impulse);
        }
    }
    public void ShowDailyAward() {
        // The target depends on the aspect: at 0.5625 the panel ends about 697 units below
        // Machine.pointY, landing with a bounce.
        transform.DOMoveY (Machine.instance.pointY - 392 / Camera.main.aspect, 2f, true).SetEase(Ease.OutBounce);
        // Setting dailyAwardsDropping stops the tilt forces, the dragging and the per-frame snap
        // in Update.
        dailyAwardsDropping = true;
        Machine.instance.uiBlocker.SetActive(true);
        Machine.instance.isVisible = true;
        chainMoving = false;
        touchingChain = false;
        UberManager.Instance.PlayUISound("dailyAwardsDown");
        uiBlocker.GetComponent<Image>().color = new Color(0,0,0,0.75f);
    }

    public void OnMachineDismissed()
    {
        dailyAwardsDropping = false;
        dailyAwardsDown = false;
        // dailyAwardsMoving stays true until Update sees the panel back at zero, so the snap does
        // not cut the 0.5-second tween short.
        dailyAwardsMoving = true;
        transform.DOLocalMoveY(0, 0.5f).OnComplete(()=> Machine.instance.isVisible = false);
    }
    public void PointerDown()
    {
        touchingChain = true;
        dailyAwardsMoving = true;
        startY = Camera.main.ScreenToWorldPoint(Input.mousePosition).y;
    }
    public void PointerUp()
    {
        // Releasing during a drop does nothing; otherwise the chain tweens back and the drag state
        // is cleared.
        if (!dailyAwardsDropping)
        {
            Machine.instance.uiBlocker.SetActive(false);
            transform.DOLocalMoveY(0, 0.5f);
            touchingChain = false;
            chainMoving = false;
            startY = 0f;
        }
    }
}
