// Stand-in for the game's server SDK (ServerSDK), built with the game because it needs src/ServerSDK's types: promo code redemption.
using BestHTTP;
using ServerSDK.JSON;
using UnityEngine;

namespace ServerSDK
{
	/// <summary>
	/// Redeems a promo code for gold.
	/// </summary>
	public static class PromoCodes
	{
		public class RedeemPromoCodeResponse : ResponseBase
		{
			public int gold;
			private bool valid;

			/// <summary>
			/// False on any error, so an unreachable server reads as a code that did not redeem.
			/// </summary>
			public bool IsValid { get { return ErrorCode == Error.None && valid; } }

			public override void LoadResponse()
			{
				valid = JSONFields.GetBool( DecodedJSON, "valid" );
				gold = JSONFields.GetInt( DecodedJSON, "gold" );
			}
		}

		private class RedeemPromoCodeRequest : RequestData
		{
			private string code;

			public RedeemPromoCodeRequest( string code )
			{
				this.code = code;
			}

			public override void BuildJSON( JSONBuilder builder )
			{
				builder.WriteKeyValue( "code", code );
				base.BuildJSON( builder );
			}
		}

		/// <summary>
		/// Without a network nothing is sent: the callback hears Error.ConnectionError and null is
		/// returned.
		/// </summary>
		public static HTTPRequest RedeemPromoCode( string code, ResponseDelegate<RedeemPromoCodeResponse> callback )
		{
			if ( Application.internetReachability == NetworkReachability.NotReachable )
			{
				if ( callback != null )
				{
					RedeemPromoCodeResponse response = new RedeemPromoCodeResponse();
					response.InitializeWithError( Error.ConnectionError );
					callback( response );
				}
				return null;
			}
			return SDK.Request<RedeemPromoCodeResponse>( "/promocodes/redeem", HTTPMethods.Post, new RedeemPromoCodeRequest( code ), callback );
		}
	}
}
