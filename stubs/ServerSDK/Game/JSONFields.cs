// Stand-in for the game's server SDK (ServerSDK), built with the game: reading typed values from decoded replies.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ServerSDK
{
	/// <summary>
	/// Reads typed values from a decoded JSON object. A missing key or a null value gives the
	/// fallback.
	/// </summary>
	internal static class JSONFields
	{
		public static string GetString( Dictionary<string, object> dict, string key )
		{
			object value;
			if ( dict.TryGetValue( key, out value ) && value != null )
				return Convert.ToString( value, CultureInfo.InvariantCulture );
			return null;
		}

		public static int GetInt( Dictionary<string, object> dict, string key, int fallback = 0 )
		{
			object value;
			if ( dict.TryGetValue( key, out value ) && value != null )
				return Convert.ToInt32( value, CultureInfo.InvariantCulture );
			return fallback;
		}

		public static float GetFloat( Dictionary<string, object> dict, string key, float fallback = 0.0f )
		{
			object value;
			if ( dict.TryGetValue( key, out value ) && value != null )
				return Convert.ToSingle( value, CultureInfo.InvariantCulture );
			return fallback;
		}

		public static bool GetBool( Dictionary<string, object> dict, string key, bool fallback = false )
		{
			object value;
			if ( dict.TryGetValue( key, out value ) && value != null )
				return Convert.ToBoolean( value, CultureInfo.InvariantCulture );
			return fallback;
		}

		/// <summary>
		/// A timestamp without a zone is read as UTC; one that does not parse gives null.
		/// </summary>
		public static DateTime? GetDate( Dictionary<string, object> dict, string key )
		{
			string text = GetString( dict, key );
			DateTime parsed;
			if ( !string.IsNullOrEmpty( text ) && DateTime.TryParse( text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out parsed ) )
				return parsed.ToUniversalTime();
			return null;
		}

		/// <summary>The objects of the list under key; none when it is missing.</summary>
		public static IEnumerable<Dictionary<string, object>> GetObjects( Dictionary<string, object> dict, string key )
		{
			object value;
			if ( dict == null || !dict.TryGetValue( key, out value ) || !( value is List<object> ) )
				yield break;
			foreach ( object entry in (List<object>)value )
				if ( entry is Dictionary<string, object> )
					yield return (Dictionary<string, object>)entry;
		}
	}
}
