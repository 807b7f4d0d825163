/*
 * Shows an island's top-score holder on a map button. It shows a logged-out icon when the player
 * is not signed in, a no-king icon when signed in, or the king's default or downloaded avatar with
 * the score. Update polls the login status and redraws on a change. The OnKingScoresUpdated
 * subscription, held while enabled, redraws when this island's scores change. A click asks MainMap
 * to show the king for the parent island.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[DisallowMultipleComponent, RequireComponent(typeof(Button), typeof(Image))]
public class ShowKingButton : MonoBehaviour, IPointerClickHandler {
    public Sprite LoggedOutIcon;
    public Sprite NoKingIcon;
    public Sprite[] DefaultAvatars;

    public Text scoreText;
    public GameObject kingObject;

    public GameObject loadingObject;

    private Island parentIsland;

    private bool isLoggedIn;

    public void Start() {
        SetReconnected();
    }

    public void OnEnable() {
        SocialManager.Instance.OnKingScoresUpdated += Instance_OnKingScoresUpdated;
    }

    public void OnDisable() {
        SocialManager.Instance.OnKingScoresUpdated -= Instance_OnKingScoresUpdated;
    }

    /// <summary>
    /// Also re-reads the parent Island; with no Island, UpdateImage does nothing.
    /// </summary>
    public void SetReconnected() {
        isLoggedIn = SocialManager.Instance.CurrentLoginStatus != SocialManager.LoginStatus.NotLoggedIn;

        parentIsland = GetComponentInParent<Island>();

        UpdateImage();
    }

    public void Update() {
        var currentlyLoggedIn = SocialManager.Instance.CurrentLoginStatus != SocialManager.LoginStatus.NotLoggedIn;
        if (isLoggedIn != currentlyLoggedIn) {
            isLoggedIn = currentlyLoggedIn;
            UpdateImage();
        }
    }

    private void UpdateImage() {
        if (parentIsland == null) {
            return;
        }

        var image = this.GetComponent<Image>();

        if (isLoggedIn) {
            var socialManager = SocialManager.Instance;

            image.sprite = NoKingIcon;

            if (socialManager.IsKingScoresDownloading) {
                // Flipping the flag makes Update see a mismatch on the next frame and call
                // UpdateImage again, so the redraw is retried every frame until the download ends.
                isLoggedIn = !isLoggedIn;

                kingObject.SetActive(false);
                scoreText.gameObject.SetActive(false);
                return;
            }

            var kings = socialManager.GetIslandKingScores(parentIsland.name);

            if (kings != null && kings.scores.Count > 0) {
                // The first score entry is treated as the king. DefaultAvatars is indexed by
                // gender, using Unknown when the user is missing.
                var king = kings.scores[0];
                var user = king.user;
                if (user == null) {
                    image.sprite = DefaultAvatars[(int)SocialUser.Gender.Unknown];
                } else {
                    image.sprite = DefaultAvatars[(int)user.gender];
                    if (user.HasAvatar) {
                        StartCoroutine(LoadKingAvatar(user));
                    }
                }

                scoreText.text = king.score.ToString();

                scoreText.gameObject.SetActive(true);
                kingObject.SetActive(true);
            }
        } else {
            image.sprite = LoggedOutIcon;

            kingObject.SetActive(false);
            scoreText.gameObject.SetActive(false);
        }
    }

    private IEnumerator LoadKingAvatar(SocialUser user) {
        var avatar = user.Avatar;
        if (avatar == null) {
            // The spinner shows only when the avatar has not been downloaded yet.
            loadingObject.SetActive(!user.IsAvatarDownloaded);

            var loading = user.LoadAvatar();
            while (loading.MoveNext()) {
                yield return null;
            }

            loadingObject.SetActive(false);

            avatar = user.Avatar;
        }

        if (avatar != null) {
            // A centered pivot with pixels per unit of width / 90 makes any avatar 90 units wide,
            // e.g. a 180 px avatar at 2 pixels per unit.
            var avatarSprite = Sprite.Create(avatar, new Rect(0.0f, 0.0f, avatar.width, avatar.height), new Vector2(0.5f, 0.5f), avatar.width / 90.0f);
            var image = GetComponent<Image>();
            image.sprite = avatarSprite;
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (this.GetComponent<Button>().IsInteractable()) {
            FindObjectOfType<MainMap>().ShowKing(parentIsland.name);
        }
    }

    private void Instance_OnKingScoresUpdated(List<string> islands) {
        if (isLoggedIn && parentIsland != null) {
            // A null list means all islands; otherwise the button redraws only when this island's
            // name is listed.
            if (islands == null || islands.IndexOf(parentIsland.name) > -1) {
                UpdateImage();
            }
        }
    }
}
