/*
 * Defines the contract for a social network backend: initialising, app activation, logging in and
 * out, loading friends, the user profile and notifications, deleting and sending notifications,
 * inviting friends, sharing a picture and getting a link. Asynchronous operations report through
 * callbacks, SocialCallback for a bare result or SocialCallbackWithResultDelegate for a result
 * that carries typed data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Receives a SocialResult for an operation that gives back no data.
/// </summary>
public delegate void SocialCallback(SocialResult result);
public delegate void SocialCallbackWithResultDelegate<T>(SocialResultWithData<T> result);

public interface ISocialModule
{
	string SystemName { get; }
	bool IsInitialized { get; }
	void Init(SocialCallback onInit);
	void ActivateApp();
	bool IsLoggedIn { get; }

	void Login(SocialCallbackWithResultDelegate<bool> loginResult);

	void Logout();

	void LoadFriends(SocialCallbackWithResultDelegate<List<SocialUser>> callback);

	void LoadUserProfile(SocialCallbackWithResultDelegate<SocialUser> callback);

	void LoadNotifications(SocialCallbackWithResultDelegate<List<SocialNotification>> callback);

	void DeleteNotification(SocialNotification notification, SocialCallback callback);

	/// <summary>
	/// Targets every id in userIds; the callback's data is an enumerable of strings.
	/// </summary>
	void SendNotification(string[] userIds, string title, string message, SocialNotification.Type action, string item, SocialCallbackWithResultDelegate<IEnumerable<string>> callback);

	void IniviteFriendsWithUI(string imageBaseURL, SocialCallback social);

	/// <summary>
	/// Posts the picture file at path with its caption; metadata, when not empty, follows the caption.
	/// </summary>
	void SharePicture(string path, string caption, string metadata, SocialCallback callback);

	void GetLink(SocialCallbackWithResultDelegate<LinkData> callback);

	string UserAccessToken { get; }

	string UserID { get; }
}
