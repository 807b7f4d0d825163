/*
 * One row of a scores list, showing a name, a score, an avatar, an optional crown and a send-life
 * button. Three Setup overloads fill the row: one from a SocialUser alone, one from a platform
 * IUserProfile with a position, and one from a SocialManager.Score with a place and a king flag.
 * Setup only stores the user or profile and a default sprite. OnEnable then starts the coroutine
 * that swaps in the real avatar, and OnDisable stops it, so a row loads its avatar when it is next
 * enabled after Setup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FriendEntry : MonoBehaviour {

	public Text nameText;
	public Text scoreText;
	public Image avatar;
	public Button sendButton;
	public GameObject kingCrown;
	public GameObject disabledButton;
	
	public GameObject loading;
	public GameObject avatarLoading;

	/// <summary>
	/// Set by the SocialUser and Score overloads. OnEnable uses it to load the avatar when the user
	/// has one.
	/// </summary>
	private SocialUser user;
	/// <summary>
	/// Kept only when the platform profile had no image yet, so that WaitForImage can pick the
	/// image up later.
	/// </summary>
	private UnityEngine.SocialPlatforms.IUserProfile userProfile;

	public void OnEnable() {
		if (user != null && user.HasAvatar) {
			StartCoroutine(LoadAvatar());
		} else if (userProfile != null) {
			StartCoroutine(WaitForImage());
		}
	}

	public void OnDisable() {
		StopAllCoroutines();
	}

	public void Setup(SocialUser profile, Sprite[] defaultAvatars) {
		user = profile;
		if (profile != null) {
			// The gender value, cast to int, indexes defaultAvatars. Index 2 is used when there is
			// no user, so the array needs at least three sprites.
			avatar.sprite = defaultAvatars[(int)profile.gender];
		} else {
			avatar.sprite = defaultAvatars[2];
		}
	}

	public void Setup(int position, int score, UnityEngine.SocialPlatforms.IUserProfile profile, Sprite[] defaultAvatars) {
		// A position of 3 gives a label like "3. name".
		nameText.text = string.Format("{0}. {1}", position, profile.userName);
		if (profile.image != null) {
			SetAvatarFromTexture(profile.image);
		} else {
			userProfile = profile;
			avatar.sprite = defaultAvatars[2];
		}
		if (kingCrown != null) {
			kingCrown.SetActive(false);
		}
		scoreText.text = score.ToString();
		// Platform leaderboard rows never offer a send or disabled button.
		sendButton.gameObject.SetActive(false);
		disabledButton.SetActive(false);
	}

	IEnumerator WaitForImage() {
		// Polls once per frame. It ends only when the image arrives or when OnDisable stops the
		// coroutine.
		while (userProfile.image == null) {
			yield return null;
		}
		SetAvatarFromTexture(userProfile.image);
	}

	public void Setup(int place, SocialManager.Score score, bool isKing, Sprite[] defaultAvatars, bool player = false) {
		user = score.user;
		
		if (user == null) {
			// A missing user gets a translated label with no place number.
			nameText.text = TranslationManager.Instance.GetTranslation("facebook", "deleted_friend");
        	avatar.sprite = defaultAvatars[2];
		} else {
			nameText.text = string.Format("{0}. {1}", place, user.name);
			avatar.sprite = defaultAvatars[(int)user.gender];
		}

		if (kingCrown != null) {
			kingCrown.SetActive(isKing);
		}
		scoreText.text = score.score.ToString();
		// Other users' rows show the send button or the disabled button, depending on
		// SocialManager.LifeSent. A row without a user shows only the disabled one, and the
		// player's own row shows neither.
		if (!player) {
			if (user != null) {
				sendButton.interactable = true;
				bool sent = SocialManager.Instance.LifeSent(user.id);
				sendButton.gameObject.SetActive(!sent);
				disabledButton.SetActive(sent);
			} else {
				sendButton.gameObject.SetActive(false);
				disabledButton.SetActive(true);
			}
		} else {
			sendButton.gameObject.SetActive(false);
			disabledButton.SetActive(false);
		}
	}

	public void SendLife() {
		// Blocks repeat taps while the request runs. Success swaps in the disabled button, and
		// failure makes the send button usable again.
		sendButton.interactable = false;
		loading.SetActive(true);
		SocialManager.Instance.SendLife(new string[] { user.id }, (result) => {
			loading.SetActive(false);
			if (result.IsSuccess) {
				sendButton.gameObject.SetActive(false);
				disabledButton.SetActive(true);
			} else {
				sendButton.interactable = true;
			}
		});
	}
	
	public IEnumerator LoadAvatar() {
		Texture2D avatar = user.Avatar;
		if (avatar == null) {
			// The spinner shows only when the avatar has not been downloaded yet.
			avatarLoading.SetActive(!user.IsAvatarDownloaded);
			IEnumerator loadingAction = user.LoadAvatar();
			// Steps the user's loader by hand, one step per frame, and discards whatever it
			// yields.
			while (loadingAction.MoveNext()) {
				yield return null; 
			}
			avatarLoading.SetActive(false);
			avatar = user.Avatar;
		}

		if (avatar != null) {
			SetAvatarFromTexture(avatar);
		}
	}

	private void SetAvatarFromTexture(Texture2D avatar) {
		// Pixels per unit is width/120 with a centred pivot. A 240-pixel texture gets 2, so every
		// avatar is 120 units wide whatever its resolution.
		Sprite sprite = Sprite.Create(avatar, new Rect(0, 0, avatar.width, avatar.height), new Vector2(0.5f, 0.5f), avatar.width/120f);
		this.avatar.sprite = sprite;
	}
}
