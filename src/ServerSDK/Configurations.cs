/*
 * Fetches configuration entries from the server's /configurations endpoint and decodes them.
 * GetConfigurations posts a ConfigurationsRequestData, whose JSON carries the optional last_update
 * timestamp, and SDK.Request hands the reply to ConfigurationsResponse.LoadResponse, which fills
 * the entry list and lastModified before the callback sees them.
 */
using BestHTTP;
using System;
using System.Collections.Generic;
using ServerSDK.JSON;
using System.Globalization;

namespace ServerSDK
{
	public static class Configurations
	{
		public struct ConfigurationEntry
		{
			public string manager;
			public byte[] data;
		}

		public class ConfigurationsResponse : ResponseBase
		{
			public DateTime? lastModified;
			public List<ConfigurationEntry> configurations = new List<ConfigurationEntry>();

			public override void LoadResponse()
			{
				string json = DecodedData;

				if ( !string.IsNullOrEmpty( json ) )
				{
					Dictionary<string, object> dict = DecodedJSON;

					// Each element of the configurations array is a JSON object with a manager
					// name and a Base64 payload, which is decoded here to raw bytes.
					List<object> configsDict = ( dict ["configurations"] as List<object> );
					foreach( Dictionary<string, object> configDict in configsDict )
					{
						configurations.Add( new ConfigurationEntry{
							manager = (string)configDict["manager"],
							data = Convert.FromBase64String( (string)configDict["data"] )
						});
					}

					DateTime parsedTS;
					// A timestamp with no offset is read as UTC; if it fails to parse,
					// lastModified stays null.
					if ( DateTime.TryParse( (string)dict["last_update"], CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out parsedTS ) )
						lastModified = parsedTS.ToUniversalTime();

				}
			}
		}

		private class ConfigurationsRequestData : RequestData
		{
			public DateTime? last_update;

			public ConfigurationsRequestData( DateTime? last_update ) : base()
			{
				this.last_update = last_update;
			}

			public override void BuildJSON (JSONBuilder builder)
			{
				// The key is left out entirely when no timestamp is given, rather than being
				// written as null.
				if ( last_update.HasValue )
					builder.WriteKeyValue( "last_update", last_update.Value );

				base.BuildJSON ( builder );
			}
		}

		public static void GetConfigurations( DateTime? last_update, ResponseDelegate<ConfigurationsResponse> callback )
		{
			SDK.Request<ConfigurationsResponse>( "/configurations", HTTPMethods.Post, new ConfigurationsRequestData( last_update ), callback );
		}
	}
}
