/*
 * Builds JSON text step by step in one StringBuilder through chained calls. Callers never write
 * commas themselves: each write first calls InsertComa, which looks at the last character to
 * decide whether a separator is needed. ResumeArray and ResumeObject take back a closing bracket
 * so more items can be appended to a finished container, and ToString returns the text built so
 * far.
 */
using System;
using System.Text;
using System.Globalization;
using ServerSDK.Ads.Rewarded_Ads;
using ServerSDK.Networking.Sockets;

namespace ServerSDK.JSON
{
	public class JSONBuilder
	{
		private StringBuilder buffer = new StringBuilder();

		public JSONBuilder BeginArray()
		{
			InsertComa();
			buffer.Append( "[" );
			return this;
		}

		public JSONBuilder EndArray()
		{
			buffer.Append( "]" );
			return this;
		}

		/// <summary>
		/// Removes a trailing ']' so the array can be extended. For example, [1,2] becomes [1,2,
		/// then WriteValue(3) gives [1,2,3, and EndArray closes it again. If the last character is
		/// not ']', nothing changes.
		/// </summary>
		public JSONBuilder ResumeArray()
		{
			int length = buffer.Length;
			if ( length > 0 && buffer[length - 1] == ']' )
				buffer.Remove( length - 1, 1 );

			return this;
		}

		public JSONBuilder BeginObject()
		{
			InsertComa();
			buffer.Append( "{" );
			return this;
		}

		public JSONBuilder EndObject()
		{
			buffer.Append( "}" );
			return this;
		}

		public JSONBuilder ResumeObject()
		{
			int length = buffer.Length;
			if ( length > 0 && buffer[length - 1] == '}' )
				buffer.Remove( length - 1, 1 );

			return this;
		}

		public JSONBuilder WriteValue( string value )
		{
			InsertComa();
			// Quotes, backslashes and control characters in the value are escaped.
			buffer.AppendFormat( "\"{0}\"", Escape( value ) );
			return this;
		}

		public JSONBuilder WriteValue(double value)
		{
			InsertComa();
			buffer.Append( value.ToString( CultureInfo.InvariantCulture ) );
			return this;
		}

		public JSONBuilder WriteValue( int value )
		{
			InsertComa();
			buffer.Append( value );
			return this;
		}

		public JSONBuilder WriteValue( DateTime value )
		{
			InsertComa();
			// The "s" format gives a sortable date and time with no time-zone offset, so the text
			// carries no UTC marker even for UTC values.
			buffer.AppendFormat( "\"{0}\"", value.ToString( "s", CultureInfo.InvariantCulture ) );
			return this;
		}

		public JSONBuilder WriteValue( bool value )
		{
			InsertComa();
			buffer.Append( ( value ? "true" : "false" ) );
			return this;
		}

		public JSONBuilder WriteValue( IJSONBuildable value )
		{
			// No comma is inserted here, so the value's own BuildJSON has to begin with a call
			// that inserts one, such as BeginObject.
			value.BuildJSON( this );
			return this;
		}

		public JSONBuilder WriteKeyValue( string key, string value )
		{
			InsertComa();
			buffer.AppendFormat( "\"{0}\":\"{1}\"", key, Escape( value ) );
			return this;
		}

		public JSONBuilder WriteKeyValue(string key, double value)
		{
			InsertComa();
			buffer.AppendFormat( "\"{0}\":{1}", key, value.ToString( CultureInfo.InvariantCulture ) );
			return this;
		}

		public JSONBuilder WriteKeyValue( string key, int value )
		{
			InsertComa();
			buffer.AppendFormat( "\"{0}\":{1}", key, value );
			return this;
		}

		public JSONBuilder WriteKeyValue( string key, bool value )
		{
			InsertComa();
			buffer.AppendFormat( "\"{0}\":{1}", key, ( value ? "true" : "false" ) );
			return this;
		}

		public JSONBuilder WriteKeyValue( string key, DateTime value )
		{
			return WriteKeyValue( key, value.ToString( "s", CultureInfo.InvariantCulture ) );
		}

		public JSONBuilder WriteKeyValue( string key, IJSONBuildable value )
		{
			WriteKey( key );
			WriteValue( value );
			return this;
		}

		public JSONBuilder WriteKey( string key )
		{
			InsertComa();
			buffer.AppendFormat( "\"{0}\":", key );
			return this;
		}

		/// <summary>
		/// A separator is needed unless the buffer is empty or the last character opens a container
		/// or ends a key. After {"a":1 a comma is added, but after { or "a": it is not.
		/// </summary>
		private void InsertComa()
		{
			int length = buffer.Length;
			if ( length > 0 )
			{
				char c = buffer[length - 1];
				if ( c != '{' && c != '[' && c != ':' )
					buffer.Append( ',' );
			}
		}

		private static string Escape( string value )
		{
			if ( value == null )
				return value;

			StringBuilder sb = new StringBuilder( value.Length );
			foreach ( char c in value )
			{
				if ( c == '"' || c == '\\' )
					sb.Append( '\\' ).Append( c );
				else if ( c < ' ' )
					sb.AppendFormat( "\\u{0:x4}", (int)c );
				else
					sb.Append( c );
			}
			return sb.ToString();
		}

		public override string ToString()
		{
			return buffer.ToString();
		}
	}
}
