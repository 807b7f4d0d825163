// Stand-in for the game's server SDK (ServerSDK) core, built with the game because it needs src/ServerSDK's types: the request body base.
using System.Collections.Generic;
using ServerSDK.JSON;

namespace ServerSDK
{
	/// <summary>
	/// The fields of a request body. The SDK opens and closes the JSON object; subclasses write their
	/// own fields and then call base.BuildJSON, which writes the additional entries (such as the
	/// sign-in fields that User adds) into the same object.
	/// </summary>
	public class RequestData : IJSONBuildable
	{
		public List<IJSONBuildable> additionalEntries = new List<IJSONBuildable>();

		public RequestData()
		{
		}

		public virtual void BuildJSON( JSONBuilder builder )
		{
			foreach ( IJSONBuildable entry in additionalEntries )
				entry.BuildJSON( builder );
		}
	}
}
