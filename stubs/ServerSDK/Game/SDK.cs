// Stand-in for the game's server SDK (ServerSDK) core, built with the game because it needs src/ServerSDK's types: sends requests to SDK.ServerAddress (this machine by default) and hands replies to callbacks.
using System;
using System.Text;
using BestHTTP;
using ServerSDK.JSON;

namespace ServerSDK
{
	/// <summary>
	/// Sends requests to the game's server and hands each reply to its callback as a T. ServerAddress
	/// is a setting that points at this machine, where the server's stand-in (stubs/GameServer) answers
	/// when it runs; otherwise a request ends with a network error, which reaches the callback like any
	/// other reply.
	/// </summary>
	public static class SDK
	{
		/// <summary>
		/// Base address of the server; resources such as "/user/login" are appended to it.
		/// </summary>
		public static string ServerAddress = "http://127.0.0.1:47080";

		/// <summary>
		/// When the server last answered. DateTime.MinValue until it does.
		/// </summary>
		public static DateTime LastSuccessfulConnection { get; private set; }

		/// <summary>
		/// Set by a network error (see Errors.IsNetworkError) and cleared by the next answer.
		/// </summary>
		public static bool IsServerDown { get; private set; }

		/// <summary>
		/// Time of the first network error of the current outage.
		/// </summary>
		public static DateTime ServerDownSince { get; private set; }

		/// <summary>
		/// The body is the JSON object that data writes (GET and HEAD send none). On completion the
		/// reply is turned into a new T with Initialize; LoadResponse runs only when there was no
		/// error, and an exception there becomes Error.InvalidResponse. The returned request can be
		/// stepped with MoveNext until it completes.
		/// </summary>
		public static HTTPRequest Request<T>( string resource, HTTPMethods method, RequestData data, ResponseDelegate<T> callback ) where T : IResponseData, new()
		{
			Uri uri = new Uri( ServerAddress.TrimEnd( '/' ) + resource );
			HTTPRequest request = new HTTPRequest( uri, method, ( req, resp ) => Finish( req, resp, callback ) );

			if ( method != HTTPMethods.Get && method != HTTPMethods.Head )
			{
				JSONBuilder builder = new JSONBuilder();
				builder.BeginObject();
				if ( data != null )
					data.BuildJSON( builder );
				builder.EndObject();

				request.AddHeader( "Content-Type", "application/json" );
				request.RawData = Encoding.UTF8.GetBytes( builder.ToString() );
			}

			return request.Send();
		}

		/// <summary>
		/// Asks the server whether it is up; the reply updates IsServerDown like any other.
		/// </summary>
		public static HTTPRequest Ping( ResponseDelegate<ResponseData> callback = null )
		{
			return Request<ResponseData>( "/ping", HTTPMethods.Get, new RequestData(), callback );
		}

		private static void Finish<T>( HTTPRequest request, HTTPResponse response, ResponseDelegate<T> callback ) where T : IResponseData, new()
		{
			T result = new T();
			result.Initialize( request, response );

			if ( result.ErrorCode == Error.None )
			{
				try
				{
					result.LoadResponse();
				}
				catch ( Exception e )
				{
					UnityEngine.Debug.LogErrorFormat( "Invalid response from {0}: {1}", request.Uri, e.Message );
					result.InitializeWithError( Error.InvalidResponse );
				}
			}

			UpdateServerState( request, result.ErrorCode );

			if ( callback != null )
				callback( result );
		}

		private static void UpdateServerState( HTTPRequest request, Error error )
		{
			if ( error.IsNetworkError() )
			{
				if ( !IsServerDown )
				{
					IsServerDown = true;
					ServerDownSince = DateTime.UtcNow;
				}
			}
			else if ( request.State == HTTPRequestStates.Finished )
			{
				IsServerDown = false;
				LastSuccessfulConnection = DateTime.UtcNow;
			}

			// The next request signs in again with the credentials User keeps.
			if ( error == Error.SessionExpired )
				User.SetSessionExpired();
		}
	}
}
