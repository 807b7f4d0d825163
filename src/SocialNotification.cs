using System;

/// <summary>
/// A request one player sent another through the social network (a life sent, or a life asked for),
/// as listed by ISocialModule.LoadNotifications. ManagersHelper saves these fields, with type as
/// an Int32, in SocialManager's notifications cache.
/// </summary>
public class SocialNotification
{
	/// <summary>
	/// Stored as its number: add new kinds at the end. Requests the game cannot read (an invite,
	/// another app's request) are Unknown, and the messages window skips them.
	/// </summary>
	public enum Type
	{
		Unknown,
		Send,
		AskFor
	}

	/// <summary>
	/// The social network's id of the request, used to delete it once it has been handled.
	/// </summary>
	public string id;
	/// <summary>
	/// Display name of the sender.
	/// </summary>
	public string from;
	public string fromId;
	public string toId;
	/// <summary>
	/// What the request carries, as the sender's game named it (for example the translated "life").
	/// </summary>
	public string item;
	public Type type = Type.Unknown;
}
