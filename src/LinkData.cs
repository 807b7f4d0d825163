using System;

/// <summary>
/// The link the application was opened with (for example adventureplanet://invite from an invite),
/// as ISocialModule.GetLink reports it: the scheme, and the action that the link's host or first
/// path part names.
/// </summary>
public class LinkData
{
	public string scheme;
	public string action;

	public LinkData()
	{
	}

	public LinkData(string scheme, string action)
	{
		this.scheme = scheme;
		this.action = action;
	}

	/// <summary>
	/// Reads "scheme://action/..." links and "http(s)://host/action/..." links. Null when url is not
	/// an absolute address.
	/// </summary>
	public static LinkData FromUrl(string url)
	{
		Uri uri;
		if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out uri))
			return null;

		string action = null;
		bool web = uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
		if (!web && !string.IsNullOrEmpty(uri.Host))
		{
			action = uri.Host;
		}
		else
		{
			string[] parts = uri.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length > 0)
				action = Uri.UnescapeDataString(parts[0]);
		}

		return new LinkData(uri.Scheme, action);
	}
}
