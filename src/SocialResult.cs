using System;

/// <summary>
/// Outcome of a social module call, handed to SocialCallback. A call succeeded exactly when error is
/// null: callers pass result.error on as "null on success".
/// </summary>
public class SocialResult
{
	public readonly string error;

	public SocialResult(string error)
	{
		this.error = error;
	}

	public bool IsSuccess
	{
		get { return error == null; }
	}
}

/// <summary>
/// A SocialResult that also carries the call's data. A failed result keeps data at its default.
/// </summary>
public class SocialResultWithData<T> : SocialResult
{
	public readonly T data;

	/// <summary>
	/// A failure (or, with a null error, a success without data).
	/// </summary>
	public SocialResultWithData(string error) : base(error)
	{
	}

	public SocialResultWithData(string error, T data) : base(error)
	{
		this.data = data;
	}
}
