// Stand-in for the game's server SDK (ServerSDK) core, built with the game because it needs src/ServerSDK's types: the reply types.
using System;
using System.Collections.Generic;
using BestHTTP;
using BestHTTP.JSON;

namespace ServerSDK
{
	/// <summary>
	/// A reply with no typed content: the error code, the body text and the body as parsed JSON.
	/// </summary>
	public class ResponseData : IResponseData
	{
		public Error errorCode = Error.None;
		public string decodedData;
		public Dictionary<string, object> decodedJSON;
		public DateTime timeStamp;

		public Error ErrorCode { get { return errorCode; } }

		public string DecodedData
		{
			get { return decodedData; }
			set { decodedData = value; }
		}

		public Dictionary<string, object> DecodedJSON
		{
			get { return decodedJSON; }
			set { decodedJSON = value; }
		}

		/// <summary>
		/// When the reply (or the error) arrived, UTC.
		/// </summary>
		public DateTime TimeStamp
		{
			get { return timeStamp; }
			set { timeStamp = value; }
		}

		/// <summary>
		/// The error comes from Errors.ExtractError. A successful body that is not a JSON object
		/// gives Error.MalformedJSON; an empty body (such as a 304 reply) leaves both data fields
		/// empty.
		/// </summary>
		public virtual void Initialize( HTTPRequest request, HTTPResponse response )
		{
			timeStamp = DateTime.UtcNow;
			errorCode = Errors.ExtractError( request, response );
			decodedData = null;
			decodedJSON = null;

			if ( errorCode == Error.None && response != null )
			{
				decodedData = response.DataAsText;
				if ( !string.IsNullOrEmpty( decodedData ) )
				{
					try
					{
						decodedJSON = Json.Decode( decodedData ) as Dictionary<string, object>;
					}
					catch ( Exception )
					{
						decodedJSON = null;
					}
					if ( decodedJSON == null )
						errorCode = Error.MalformedJSON;
				}
			}
		}

		public virtual void InitializeWithError( Error error )
		{
			timeStamp = DateTime.UtcNow;
			errorCode = error;
		}

		public virtual void LoadResponse()
		{
		}
	}

	/// <summary>
	/// Base of the typed replies: the plain reply is kept in baseResponse and the subclass reads its
	/// content from DecodedJSON in LoadResponse, which runs only when there was no error.
	/// </summary>
	public abstract class ResponseBase : IResponseData
	{
		public ResponseData baseResponse = new ResponseData();

		public Error ErrorCode { get { return baseResponse.ErrorCode; } }

		public string DecodedData
		{
			get { return baseResponse.DecodedData; }
			set { baseResponse.DecodedData = value; }
		}

		public Dictionary<string, object> DecodedJSON
		{
			get { return baseResponse.DecodedJSON; }
			set { baseResponse.DecodedJSON = value; }
		}

		public DateTime TimeStamp
		{
			get { return baseResponse.TimeStamp; }
			set { baseResponse.TimeStamp = value; }
		}

		public void Initialize( HTTPRequest request, HTTPResponse response )
		{
			baseResponse.Initialize( request, response );
		}

		public void InitializeWithError( Error error )
		{
			baseResponse.InitializeWithError( error );
		}

		public abstract void LoadResponse();
	}
}
