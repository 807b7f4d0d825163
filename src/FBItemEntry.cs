/*
 * Fills one list row for a social notification: sender name, avatar and a selection toggle.
 * Initialize stores the notification and puts the sender into the translated text. It then looks
 * up the friend and either loads their avatar through a coroutine or, without one, picks a default
 * sprite by gender from a KingOfTheIsland found in the scene. An unknown friend leaves the avatar
 * untouched.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FBItemEntry : MonoBehaviour
{
    public Image avatarImage;
    public ParametrizedTranslateText text;
    public Toggle toggle;
    public GameObject loading;

    private SocialNotification notification;

    public bool Selected { get { return toggle.isOn; } set { toggle.isOn = value; } }
    public SocialNotification Notification { get { return notification; } }

    public void Initialize(SocialNotification notification)
    {
        this.notification = notification;
        // The first translation parameter is the sender's name; TranslationChanged redraws the
        // text with it.
        text.parameters[0] = notification.from;
        text.TranslationChanged();

        var friend = SocialManager.Instance.GetFriend(notification.fromId);
        if (friend != null)
        {
            if (friend.HasAvatar)
            {
                StartCoroutine(LoadAvatar(friend));
            }
            else
            {
                var kotiSingleton = FindObjectOfType<KingOfTheIsland>();
                if (kotiSingleton != null)
                    avatarImage.sprite = kotiSingleton.defaultAvatars[(int) friend.gender];
            }
        }
    }

    /// <summary>
    /// Advances the user's own LoadAvatar enumerator one step per frame. The loading indicator
    /// appears only when the avatar is not yet downloaded.
    /// </summary>
    public IEnumerator LoadAvatar(SocialUser user)
    {
        var avatar = user.Avatar;
        if (avatar == null)
        {
            loading.SetActive(!user.IsAvatarDownloaded);
            var loadingAvatar = user.LoadAvatar();
            while (loadingAvatar.MoveNext())
            {
                yield return null;
            }
            loading.SetActive(false);
            avatar = user.Avatar;
        }

        if (avatar != null)
        {
            // Pixels per unit is width/120, so any avatar spans 120 units wide. For example, a
            // 240-pixel texture gets 2 pixels per unit.
            Sprite avatarSprite = Sprite.Create(avatar, new Rect(0, 0, avatar.width, avatar.height),
                new Vector2(0.5f, 0.5f), avatar.width/120f);
            avatarImage.sprite = avatarSprite;
        }
    }
}
