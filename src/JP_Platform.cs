/*
 * Runs one recyclable platform that climbs at the manager's speed and is switched off once it
 * leaves the top of the view. InitData must run before the first Update, because Update reads
 * gameManager and only InitData sets it. InitData places the platform, picks its symbol and starts
 * a fade-in; DrawPlatform then arms a hide timer. When that timer runs out, the platform is marked
 * nonActive and shrink and fade tweens start and are registered with the current minigame. State
 * is shared through gameManager: the platform list, platformHigh, the symbol id list and the
 * hero's current platform.
 */
using UnityEngine;
using DG.Tweening;

public class JP_Platform : MonoBehaviour {

	/// <summary>
	/// Symbol sprites; the id chosen in InitData or SetProperSprite selects which one the "symbol"
	/// child shows.
	/// </summary>
	public Sprite sprLeft, sprRight, sprCenter;
	/// <summary>
	/// idSprite is the id last passed to SetProperSprite.
	/// </summary>
	internal int idSprite, idP;

	private JP_GameManager gameManager;
	private SpriteRenderer sprRen;
	/// <summary>
	/// Timer sentinels: a value of -20 means idle. A positive timeToHide counts down, and the hide
	/// branch fires once when it falls into (-10, 0].
	/// </summary>
	private float timeToHide, timeToDeactivate;
	/// <summary>
	/// Goes true once the hide branch has fired and false again in InitData.
	/// </summary>
	internal bool nonActive;
	/// <summary>
	/// Hide tweens kept so they can be unregistered from the minigame when the platform is recycled
	/// or reused.
	/// </summary>
	private Tween scalePlatform, spritePlatform, spriteSymbolPlatform;

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// The platform freezes while the game is paused or not yet started.
		if (gameObject.activeSelf && gameManager.start && !IslandsManager.Instance.currentGameObject.isGamePaused) {
			// The first platform stays still; every other platform climbs by platformSpeed units
			// per second.
			if(!gameManager.firstPlatform)
				transform.Translate(Vector2.up * gameManager.platformSpeed * Time.deltaTime);

			// The top of an orthographic view is camera y plus orthographicSize, and platformHigh
			// adds a margin. Example: camera y 0, size 5 and platformHigh 1.5 switch the platform
			// off once y passes 6.5.
			if(transform.position.y > Camera.main.transform.position.y + Camera.main.orthographicSize + gameManager.platformHigh)
			{
				// The platform is dropped from the manager's list and its tweens are unregistered
				// before it is deactivated for reuse.
				gameManager.platforms.Remove(gameObject);

				if(scalePlatform!=null)
				IslandsManager.Instance.currentGameObject.RemoveManagedItem(scalePlatform);

				if(spritePlatform != null)
				IslandsManager.Instance.currentGameObject.RemoveManagedItem(spritePlatform);

				if(spriteSymbolPlatform != null)
				IslandsManager.Instance.currentGameObject.RemoveManagedItem(spriteSymbolPlatform);

				scalePlatform = null;
				spritePlatform = null;
				spriteSymbolPlatform = null;
				// A hero still standing on a platform that scrolls off loses.
				if(gameManager.heroScript.currentPlatform == gameObject)
				{
					gameManager.SetDying();

				}

				// Resetting now means a reused platform starts from the hidden state before
				// InitData fades it in.
				ResetAnim();

				gameObject.SetActive(false);
			}
			else
			{

				// DrawPlatform sets timeToHide positive. Example: 3 counts down to 0 or below, the
				// branch below runs once and then parks the timer at -20.
				if(timeToHide > 0)
				{
					timeToHide -= Time.deltaTime;
				}
				else if(timeToHide >-10)
				{
					nonActive = true;
					// A hero standing on a platform when it starts hiding loses.
					if(gameManager.heroScript.currentPlatform == gameObject)
					{
						gameManager.SetDying();
					}

					scalePlatform = transform.DOScale(Vector3.zero, 2);
					spritePlatform = GetComponent<SpriteRenderer>().DOFade(0,1);
					spriteSymbolPlatform = sprRen.DOFade(0,2);
					IslandsManager.Instance.currentGameObject.RegisterManagedItem(scalePlatform, Minigame.ManagedItemBehaviour.Stop);
					IslandsManager.Instance.currentGameObject.RegisterManagedItem(spriteSymbolPlatform, Minigame.ManagedItemBehaviour.Stop);
					IslandsManager.Instance.currentGameObject.RegisterManagedItem(spritePlatform, Minigame.ManagedItemBehaviour.Stop);
					timeToDeactivate = 1;
					timeToHide = -20;
				}

				if(timeToDeactivate > 0)
				{
					timeToDeactivate -= Time.deltaTime;
				}
			}

		}
	
	}

	internal void InitData(Vector2 pos, JP_GameManager manager, int id)
	{
		gameManager = manager;
		transform.position = pos;
		// platformHigh is worked out once, as 1.5 times the sprite height of the last platform in
		// the list. The list must not be empty at this point.
		if (gameManager.platformHigh == 0)
		{
			gameManager.platformHigh = gameManager.platforms[gameManager.platforms.Count-1].GetComponent<SpriteRenderer>().bounds.size.y*1.5f;
		}

		// The symbol is drawn by a child object that must be named "symbol".
		sprRen = transform.FindChild("symbol").GetComponent<SpriteRenderer>();
		sprRen.color = Color.white;
		if (id == 0)
		{
			sprRen.sprite = sprLeft;
		}
		else if (id == 1)
		{
			sprRen.sprite = sprRight;
		}
		else
			sprRen.sprite = sprCenter;

		timeToHide = -20;
		timeToDeactivate = -20;
		nonActive = false;

		// Tweens from an earlier use of this pooled object are unregistered before the platform is
		// reused.
		if(scalePlatform != null)
			IslandsManager.Instance.currentGameObject.RemoveManagedItem(scalePlatform);
		
		if(spritePlatform != null)
			IslandsManager.Instance.currentGameObject.RemoveManagedItem(spritePlatform);
		
		if(spriteSymbolPlatform != null)
			IslandsManager.Instance.currentGameObject.RemoveManagedItem(spriteSymbolPlatform);
		
		scalePlatform = null;
		spritePlatform = null;
		spriteSymbolPlatform = null;


			// When this is the only listed platform, ResetAnim shows it at once; otherwise it
			// scales to 0.7 and fades in from the zero state.
			ResetAnim();
			if (gameManager.platforms.Count != 1)
			{
			transform.DOScale(Vector3.one * 0.7f, 1);
			GetComponent<SpriteRenderer>().DOFade(1, 0.5f);
			sprRen.DOFade(1,1);
			}

	}

	/// <summary>
	/// Stores the side id on the manager rather than on the platform.
	/// </summary>
	internal void SetLastId(int id)
	{
		gameManager.idPlatformSide = id;
	}

	/// <summary>
	/// The id is also appended to the manager's symbol list. While this is the only platform, it
	/// becomes the hero's current symbol.
	/// </summary>
	internal void SetProperSprite(int id)
	{
		if (id == 0)
		{
			sprRen.sprite = sprLeft;
		}
		else if (id == 1)
		{
			sprRen.sprite = sprCenter;
		}
		else
			sprRen.sprite = sprRight;

		idSprite = id;
		gameManager.idsSymbolsPlatforms.Add(id);
		if (gameManager.platforms.Count == 1)
			gameManager.heroScript.idCurrentSymbol = id;
	}

	/// <summary>
	/// Arms the hide countdown that Update runs, using the manager's shared duration.
	/// </summary>
	internal void DrawPlatform()
	{
		timeToHide = gameManager.timeToHidePlatform;
	}

	/// <summary>
	/// A lone listed platform is shown at full alpha and 0.7 scale, the size the fade-in ends at.
	/// Any other platform is hidden at zero scale so InitData can animate it in.
	/// </summary>
	internal void ResetAnim()
	{
		if (gameManager.platforms.Count != 1)
		{
			GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			sprRen.color = new Color(1, 1, 1, 0);
			transform.localScale = Vector3.zero;
			transform.eulerAngles = Vector3.zero;
		}
		else
		{
			GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
			sprRen.color = new Color(1, 1, 1, 1);
			transform.localScale = Vector3.one * 0.7f;
			transform.eulerAngles = Vector3.zero;
			

		}
		transform.eulerAngles = new Vector3(0, 0, Random.Range(-5.1f, -2.1f));
		transform.eulerAngles = Vector3.zero;
	}

}
