using System;
using System.Collections.Generic;
using BestHTTP;

namespace ServerSDK {
	/// <summary>
	/// The side specific implementation of ServerSDK is allowed to use this class or another implementation of IResponseData
	/// </summary>
	public interface IResponseData {
		/// <summary>
		/// Either this or InitializeWithError sets up the instance, which must have a parameterless
		/// constructor per ResponseDelegate.
		/// </summary>
		void Initialize(HTTPRequest request, HTTPResponse response);
		void LoadResponse();
		void InitializeWithError(Error error);

		/// <summary>
		/// Getter only, so implementers set it internally during initialization.
		/// </summary>
		Error ErrorCode { get; }
		string DecodedData { get; set; }
		Dictionary<string, object> DecodedJSON { get; set; }
		DateTime TimeStamp { get; set; }
	}
}
