/*
 * Shows one system message in a list: title, description, an optional expiry countdown, an
 * optional action button and an icon loaded in the background. Initialize fills the widgets from
 * the message, and Update keeps the countdown running while the timer is visible. Action either
 * opens the message's dialog through the system messages popup or asks MessagesManager to apply
 * the action, and then raises OnAction.
 */
using System;
using System.Collections;
using ServerSDK.Messages;
using UnityEngine;
using UnityEngine.UI;

public class SystemMessageEntry : MonoBehaviour
{
	public Image icon;
	public Text title;
	public Text description;
	public Text timerText;
	public Button actionButton;
	public TranslateText actionText;
	public GameObject timerObject;

	public MainUI mainUI;

	public MessageActionEvent OnAction;

	MessagesManager.Message message;

	public void Initialize( MessagesManager.Message message )
	{
		this.message = message;

		title.text = string.Format( message.Title, message.parameters );
		description.text = message.Description;

		if ( message.validUntil != null )
		{
			timerObject.SetActive( true );
			UpdateTime();
		}
		else
		{
			timerObject.SetActive( false );
		}

		if ( message.action != MessageAction.None )
		{
			// The button label is a translation key built from the action name, so
			// MessageAction.Info gives "action_info".
			actionText.entry = string.Format( "action_{0}", message.action.ToString().ToLower() );
			actionText.TranslationChanged();

			actionButton.gameObject.SetActive( true );
		}
		else
		{
			actionButton.gameObject.SetActive( false );
		}

		if ( message.HasIcon )
			StartCoroutine( SetIcon() );
	}

	public void Update()
	{
		if ( timerObject.activeSelf )
			UpdateTime();
	}

	public void UpdateTime()
	{
		string time = string.Empty;
		TimeSpan ts = message.validUntil.Value - DateTime.UtcNow;

		// Only the two largest units are shown: 1 day 3 hours 20 minutes reads "1d 3h", and 45
		// minutes 10 seconds reads "45m 10s".
		if ( ts.TotalDays >= 1 )
			time = string.Format( "{0}d {1}h", ts.Days, ts.Hours );
		else if ( ts.TotalHours >= 1 )
			time = string.Format( "{0}h {1}m", ts.Hours, ts.Minutes );
		else
			time = string.Format( "{0}m {1}s", ts.Minutes, ts.Seconds );

		timerText.text = time;
	}

	public void Action()
	{
		if ( message.action == MessageAction.Info && message.dialog != null )
		{
			StartCoroutine( ShowMessage() );
		}
		else if ( MessagesManager.Instance.ApplyMessageAction( message ) )
		{
			gameObject.SetActive( false );
		}
		else
		{
			title.text = string.Format( message.Title, message.parameters );
		}

		if ( OnAction != null )
			OnAction.Invoke( message.action );
	}

	public IEnumerator ShowMessage()
	{
		IEnumerator action = mainUI.systemMessagesPopup.Show( message.dialog );

		while ( action.MoveNext() )
		{
			// The popup yields its result last. A bool means the dialog closed with no follow-up,
			// so the messages view is closed and forwarding stops. Any other yielded value, such
			// as a shop coroutine, is passed on to this coroutine's runner.
			if ( action.Current is bool )
			{
				mainUI.messages.Close();
				yield break;
			}

			yield return action.Current;
		}
	}

	public IEnumerator SetIcon()
	{
		IEnumerator loading = message.LoadIcon();
		while ( loading.MoveNext() )
			yield return loading.Current;

		Texture2D texture = message.IconTexture;
		Sprite sprite = Sprite.Create( texture, new Rect( 0, 0, texture.width, texture.height ), new Vector2( 0.5f, 0.5f ), 0.0088495575f );

		icon.sprite = sprite;
	}
}
