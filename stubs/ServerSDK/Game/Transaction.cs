// Stand-in for the game's server SDK (ServerSDK), built with the game because it needs src/ServerSDK's types: server check of a store purchase.
using System;
using System.Text;
using BestHTTP;
using ServerSDK.JSON;
using UnityEngine.Purchasing;

namespace ServerSDK
{
	/// <summary>
	/// Asks the server to check a store purchase before it is granted.
	/// </summary>
	public static class Transaction
	{
		public class VerifyTransactionResponse : ResponseBase
		{
			/// <summary>
			/// 0 when the server accepted the transaction. Any other value, including the -1 that an
			/// error leaves, means it was not verified.
			/// </summary>
			public int TransactionStatus { get; private set; }

			public VerifyTransactionResponse()
			{
				TransactionStatus = -1;
			}

			public override void LoadResponse()
			{
				TransactionStatus = JSONFields.GetInt( DecodedJSON, "status", -1 );
			}
		}

		private class VerifyTransactionRequest : RequestData
		{
			private string purchaseId;
			private string sku;
			private string transactionId;
			private string receipt;

			public VerifyTransactionRequest( Purchases.SystemPurchase purchase, Product product )
			{
				purchaseId = purchase.id;
				sku = purchase.sku;
				transactionId = product.transactionID;
				receipt = product.receipt;
			}

			/// <summary>
			/// The receipt is JSON itself, which JSONBuilder would not escape, so it is sent as base64.
			/// </summary>
			public override void BuildJSON( JSONBuilder builder )
			{
				builder.WriteKeyValue( "id", purchaseId )
					.WriteKeyValue( "sku", sku )
					.WriteKeyValue( "transaction", transactionId )
					.WriteKeyValue( "receipt", Convert.ToBase64String( Encoding.UTF8.GetBytes( receipt ?? string.Empty ) ) );
				base.BuildJSON( builder );
			}
		}

		public static HTTPRequest VerifyTransaction( Purchases.SystemPurchase purchase, Product product, ResponseDelegate<VerifyTransactionResponse> callback )
		{
			return SDK.Request<VerifyTransactionResponse>( "/purchases/verify", HTTPMethods.Post, new VerifyTransactionRequest( purchase, product ), callback );
		}
	}
}
