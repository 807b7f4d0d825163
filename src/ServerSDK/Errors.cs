/*
 * Maps a finished or failed BestHTTP request to the SDK's Error codes, and groups some of those
 * codes as network problems. ExtractError checks the request state first, and only a Finished
 * request looks at the HTTP status, where 200 and 304 both count as success. Every path that is
 * not matched logs the state and returns UnknownError.
 */
using BestHTTP;
using System;
using System.Net.Sockets;
using ServerSDK.Games;
using ServerSDK.JSON;
using UnityEngine.SceneManagement;

namespace ServerSDK
{
	public static class Errors
	{
		public static Error ExtractError( HTTPRequest req, HTTPResponse resp )
		{
			switch( req.State )
			{
				case HTTPRequestStates.Finished: //REQUEST FINISHED
					switch( resp.StatusCode ) //HTTP STATUS CODE
					{
						case 200: //OK
							return Error.None;
						case 304: //NOT MODIFIED
							return Error.None;
						case 400: //BAD REQUEST
							return Error.TransportError;
						case 401: //UNAUTHORIZED
							return Error.CredentialsError;
						case 402: //PAYMENT_REQUIRED
							return Error.InvalidVersion;
						case 404: //NOT FOUND
							return Error.NotFound;
						case 409: //CONFLICT
							return Error.SessionExpired;
						case 417: //EXPECTATION_FAILED
							return Error.TimestampError;
						case 500: //INTERNAL SERVER ERROR
							return Error.ServerError;
						case 740: //SIGNATURE_ERROR
							return Error.SignatureError;
						case 753: //MALFORMED_JSON
							return Error.MalformedJSON;
						// A finished request with an unlisted status code is logged here and then
						// falls through to the UnknownError return at the end.
						default:
							UnityEngine.Debug.LogErrorFormat( "Unknown error code {0}", resp.StatusCode );
							break;
					}
					break;
				case HTTPRequestStates.TimedOut: //REQUEST TIMED OUT
					return Error.ResponseTimeOut;
				case HTTPRequestStates.ConnectionTimedOut: //CONNECTION TIMED OUT
					return Error.ConnectionTimeOut;
				case HTTPRequestStates.Error: //REQUEST ENDED WITH AN ERROR
					// A socket exception counts as a connection failure; any other exception, or
					// none at all, is only logged and ends as UnknownError.
					if ( req.Exception is SocketException )
					{
						UnityEngine.Debug.LogErrorFormat( "Socket exception was thrown! {0}\n{1}", req.Exception.Message, req.Exception.StackTrace );
						return Error.ConnectionError;
					}
					else if ( req.Exception != null )
					{
						UnityEngine.Debug.LogErrorFormat( "Exception thrown! {0}\n{1}", req.Exception.Message, req.Exception.StackTrace );
						if ( req.Exception.InnerException != null )
							UnityEngine.Debug.LogErrorFormat( "Inner exception: {0}", req.Exception.InnerException.Message );
					}
					else
					{
						UnityEngine.Debug.LogError( "null exception" );
					}
					break;
				default:
					break;
			}
			UnityEngine.Debug.LogErrorFormat( "Unknown error! State: {0}", req.State );
			return Error.UnknownError;
		}

		/// <summary>
		/// Only server failures, a missing resource, both kinds of timeout and connection errors
		/// count as network errors; credential, version, session, timestamp, signature and JSON
		/// errors do not.
		/// </summary>
		public static bool IsNetworkError( this Error errorCode )
		{
			switch( errorCode )
			{
				case Error.ServerError:
				case Error.NotFound:
				case Error.ConnectionTimeOut:
				case Error.ResponseTimeOut:
				case Error.ConnectionError:
					return true;
				default:
					return false;
			}
		}
	}
}
