// Stand-in for the game's server SDK (ServerSDK), built with the game because it needs src/ServerSDK's Error: other names for Error.None.
namespace ServerSDK
{
	/// <summary>
	/// Names that some callers use for Error.None, the code of a request that succeeded.
	/// </summary>
	public static class ErrorCodes
	{
		public const Error Ok = Error.None;
	}

	public static class ResponseError
	{
		public const Error None = Error.None;
	}

	public static class ResponseErrorCode
	{
		public const Error Ok = Error.None;
	}
}
