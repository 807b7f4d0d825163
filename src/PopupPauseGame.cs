/*
 * Drives a pause popup: on enable its buttons bounce in, and the retry and exit-to-map buttons
 * open a shared confirmation box whose Yes action is whichever button set it last. The box is
 * shown and hidden by one reusable DOTween sequence, built once, played forward to show and
 * backwards to hide, with play and rewind callbacks switching its active state. Before it is
 * shown, the box is moved to a fixed sibling index for each action so it sits beside the button
 * that opened it. Confirming logs an analytics event when an analytics instance exists, then
 * either restarts the game through a coroutine or quits to the map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class PopupPauseGame : MonoBehaviour {
    public  GameObject buttonContainer;
    public  GameObject questionBox;
    [SerializeField] public Button RetryButton;
    [SerializeField] public Button BackToMapButton;
    
    private GameObject        questionBoxChild;
    private LayoutElement     questionBoxLayout;
    private Vector2           layoutdefault;
    private Sequence          questionBoxAnim;
    private Action            questionBoxYes;
    
    public  Sprite[] YesIcon;
    public  Image    questionBoxYesImage;

    /// <summary>
    /// Key is the sibling index the question box is moved to, and Value is the action run when Yes
    /// is pressed.
    /// </summary>
    private KeyValuePair<int, Action> retryTuple,mapTuple;

	private void Awake()
	{
		questionBoxChild  = questionBox.transform.GetChild(0).gameObject;
		questionBoxLayout = questionBox.GetComponent<LayoutElement>();
		// Records the min size set in the editor as the target the show tween grows to, before any
		// code sets minHeight to zero.
		layoutdefault     = new Vector2(questionBoxLayout.minWidth, questionBoxLayout.minHeight);

		retryTuple = new KeyValuePair<int, Action>( 2, () => {
			if (GoogleAnalyticsV4.instance != null)
			{
				var currentGame = IslandsManager.Instance.currentGame; 
				GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder()
					.SetEventCategory("Minigames")
					.SetEventAction("Retry")
					.SetEventLabel(string.Format("{0}.{1}",currentGame.island.name, currentGame.name) )
				);
			}
			StartCoroutine(RestartGameCoroutine());
		});

		mapTuple = new KeyValuePair<int, Action>(
			5,
			() => {
				if (GoogleAnalyticsV4.instance != null)
				{
					var currentGame = IslandsManager.Instance.currentGame;
					GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder()
						.SetEventCategory("Minigames")
						.SetEventAction("Rage quit")
						.SetEventLabel(string.Format("{0}.{1}",currentGame.island.name, currentGame.name) )
						.SetCustomDimension(1,IslandsManager.Instance.currentGameObject.LossesInRow.ToString() ) 
					);
				}
					IslandsManager.Instance.currentGameObject.QuitGame(false);
			} 
		);
	}

    private void Start()
    {       
        // Builds the sequence only once. OnEnable also calls this, and a killed sequence sets the
        // field back to null so it is rebuilt here.
        if ( null == questionBoxAnim )
        {
            CreateQuestionAnim();
            questionBoxAnim.Pause();
        }
    }

	private void OnEnable()
	{
        Start();       
		questionBoxLayout.minHeight    = 0;
		questionBoxChild.transform.localScale = Vector3.zero;
		questionBox.SetActive(false);

		foreach ( Button b in buttonContainer.GetComponentsInChildren<Button>() )
		{
			b.transform.transform.localScale = Vector3.zero;
			// Each button starts at zero scale and bounces up to full size over half a second
			// every time the popup opens.
			b.transform.DOScale(1f, .5f).SetEase( Ease.OutBounce );
		}

	}

	public void QuestionBoxYes() {
		if ( null != questionBoxYes ) {
			questionBoxYes();
		}
	}
	public void QuestionBoxNo() {
        questionBoxAnim.PlayBackwards();
    }
	public void Close() {
		gameObject.SetActive(false);
	}
    public void ResumeGame()
    {
        IslandsManager.Instance.currentGameObject.ResumeGame(true);
		Close();
    }

    public void ExitToMap()
    {
        // Uses icon 1 in free play or before the game has started, and icon 0 otherwise.
        questionBoxYesImage.sprite = YesIcon[(IslandsManager.Instance.currentGameObject.IsFreePlay || (IslandsManager.Instance.currentGameObject.isGameStarted==false)) ? 1 : 0];
        SetQuestionBox(mapTuple);
    }

    public void RestartGame()
    {
        questionBoxYesImage.sprite = YesIcon[IslandsManager.Instance.currentGameObject.IsFreePlay ? 1 : 0];
        SetQuestionBox(retryTuple);
    }

    private void SetQuestionBox(KeyValuePair<int,Action> actionTuple)
    {
        Sequence anim = questionBoxAnim;
        int oldSibblingIndex = questionBox.transform.GetSiblingIndex();
        questionBox.transform.SetSiblingIndex( actionTuple.Key );
        questionBoxYes                  = actionTuple.Value;

        
        if ( questionBox.activeSelf )
        {
            {
                // If the box is already open and a different button was pressed, it moves and
                // replays from the start. Retry then exit changes the index from 2 to 5, so it
                // replays. Pressing the same button again closes it.
                if(oldSibblingIndex != actionTuple.Key)
                {
                    anim.Restart(true);
                    anim.Play();
                }
                else
                {
                    anim.PlayBackwards();
                }
                
                return;
            }
        }
        anim.Restart(true);
        anim.Play();
    }
    
    private static Action ahg;
    
    private void CreateQuestionAnim()
    {
        questionBoxAnim = DOTween.Sequence();
        questionBoxLayout.minHeight    = 0;
        questionBoxChild.transform.localScale = Vector3.zero;
        
        questionBoxAnim.Join( questionBoxLayout.DOMinSize( layoutdefault, .4f ).OnRewind( () => {
            questionBoxLayout.minHeight = 0;
        } ) );
        questionBoxAnim.Join( questionBoxChild.transform.DOScale( 1f, .4f ).SetEase( Ease.OutExpo ) );          

        // Rewind fires when a backwards play reaches the start, which hides the box. Play turns
        // the box on first so the tweens are visible.
        questionBoxAnim.OnRewind(()=>
        {
            questionBoxChild.transform.localScale = Vector3.zero;
            questionBox.SetActive(false);
        } ).OnPlay(()=>
        {
            questionBox.SetActive(true);
        } ).SetAutoKill(false).OnKill(()=>
        {
            // Autokill is off so the sequence survives completion and can be replayed. If it is
            // killed anyway, nulling the field lets Start rebuild it.
            Debug.LogError("Someone killed all tweens, this absolutely forbidden!!!!!");
            questionBoxAnim = null;
        });
    }

    public void QuestionBoxHide() {
        if (questionBox.activeSelf) {
            questionBoxAnim.PlayBackwards();                       
        }
    }

	private IEnumerator RestartGameCoroutine() {
		// Waits for the end of the frame, then closes the popup, resumes the paused game and ends
		// it by the user.
		yield return new WaitForEndOfFrame();

		Close();

		IslandsManager.Instance.currentGameObject.ResumeGame(false);
		IslandsManager.Instance.currentGameObject.EndGameByUser();

    }
}
