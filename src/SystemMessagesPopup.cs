/*
 * Shows a message dialog and lets a coroutine wait until the player dismisses it. Show fills in
 * the text, the optional image and the action button, activates the popup, yields until it is
 * hidden, and then yields dialogResult last. Close, reached from Action or ShowOtherDialog,
 * reports the dialog to MessagesManager and hides the object, which ends that wait.
 */
using System;
using System.Collections;
using ServerSDK.Messages;
using UnityEngine;
using UnityEngine.UI;

public class SystemMessagesPopup : MonoBehaviour
{
	public Text title;
	public Text description;
	public Image image;
	public TranslateText actionText;
	public GameObject actionObject;

	public MainUI mainUI;

	MessagesManager.MessageDialog message;

	object dialogResult = true;

	public IEnumerator Show( MessagesManager.MessageDialog message )
	{
		// The result is reset for each showing and stays true unless a shop action replaces it
		// with that shop's coroutine.
		dialogResult = true;

		this.message = message;

		title.text = message.Title;
		// Literal backslash-n sequences in the text are turned into real line breaks.
		description.text = message.Description.Replace( "\\n", "\n" );

		if ( message.HaveImage )
		{
			IEnumerator loading = message.LoadImage();
			while ( loading.MoveNext() )
				yield return null;

			Texture2D texture = message.ImageTexture;
			Sprite sprite = Sprite.Create( texture, new Rect( 0, 0, texture.width, texture.height ), new Vector2( 0.5f, 0.5f ), 1f );

			image.sprite = sprite;
			image.gameObject.SetActive( true );
		}
		else
		{
			image.gameObject.SetActive( false );
		}

		if ( message.action != MessageDialog.DialogAction.Close )
		{
			actionText.entry = string.Format( "action_{0}", message.action.ToString().ToLower() );
			actionText.TranslationChanged();

			actionObject.SetActive( true );
		}
		else
		{
			actionObject.SetActive( false );
		}

		gameObject.SetActive( true );

		while ( gameObject.activeSelf )
			yield return null;

		yield return dialogResult;
	}

	public void Action()
	{
		if ( message.action == MessageDialog.DialogAction.Close )
		{
			mainUI.mainMap.UpdateUI();
			Close();
		}
		else
		{
			ShowOtherDialog();
		}
	}

	void ShowOtherDialog()
	{
		IEnumerator result = null;

		switch ( message.action )
		{
			case MessageDialog.DialogAction.OpenGameShop:
				result = mainUI.noLifesPopup.BuyLifes();
				break;
			case MessageDialog.DialogAction.OpenSystemShop:
				result = mainUI.noLifesPopup.BuyGold();
				break;
			default:
				Close();
				return;
		}

		// The shop coroutine is handed back to whoever called Show rather than being started here.
		dialogResult = result;
		Close();
	}

	public void Close()
	{
		MessagesManager.Instance.DialogClosed( message );

		gameObject.SetActive( false );
	}
}
