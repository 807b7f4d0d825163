// Stand-in for the game's server SDK (ServerSDK), built with the game because its requests need src/ServerSDK's types: the shop's products and their download.
using System;
using System.Collections.Generic;
using BestHTTP;

namespace ServerSDK
{
	/// <summary>
	/// The products that the server offers: system purchases are bought with real money through the
	/// store (sku), application purchases with gold (price). A product may shadow another one (its
	/// shadows field names that product's id): while the shadowing product is within its validity
	/// window it replaces the shadowed one, which then counts as inactive.
	/// </summary>
	public static class Purchases
	{
		[Serializable]
		public abstract class BasePurchase
		{
			public string id;
			public string item;
			public int quantity;
			public string icon;
			public bool consumable;
			public DateTime? validFrom;
			public DateTime? validUntil;
			public string shadows;

			/// <summary>
			/// The products that shadow this one; filled by ResolveShadowing.
			/// </summary>
			[NonSerialized]
			public List<BasePurchase> shadowedBy = new List<BasePurchase>();

			[NonSerialized]
			private BasePurchase shadowed;

			/// <summary>
			/// The product that this one shadows, once ResolveShadowing has found it.
			/// </summary>
			protected BasePurchase Shadowed { get { return shadowed; } }

			/// <summary>
			/// A product that shadows another one is a promotion of it.
			/// </summary>
			public bool HasPromotion { get { return shadowed != null; } }

			/// <summary>
			/// Within the validity window (both bounds optional and inclusive) and not replaced by a
			/// shadowing product that is within its own window, however deep the chain.
			/// </summary>
			public bool IsActive( DateTime date )
			{
				if ( !IsInWindow( date ) )
					return false;
				return !IsShadowedAt( date, new HashSet<BasePurchase> { this } );
			}

			private bool IsInWindow( DateTime date )
			{
				if ( validFrom.HasValue && validFrom.Value > date )
					return false;
				if ( validUntil.HasValue && validUntil.Value < date )
					return false;
				return true;
			}

			private bool IsShadowedAt( DateTime date, HashSet<BasePurchase> seen )
			{
				foreach ( BasePurchase shadow in shadowedBy )
				{
					if ( !seen.Add( shadow ) )
						continue;
					if ( shadow.IsInWindow( date ) || shadow.IsShadowedAt( date, seen ) )
						return true;
				}
				return false;
			}

			/// <summary>
			/// Links this product with the one it shadows among products: that product lists this
			/// one in shadowedBy. An id that is not in products leaves the product unlinked.
			/// </summary>
			public void ResolveShadowing<T>( IDictionary<string, T> products ) where T : BasePurchase
			{
				shadowed = null;
				T target;
				if ( !string.IsNullOrEmpty( shadows ) && products.TryGetValue( shadows, out target ) && target != null && target != this )
				{
					shadowed = target;
					if ( !target.shadowedBy.Contains( this ) )
						target.shadowedBy.Add( this );
				}
			}

			/// <summary>
			/// Copies the data fields; the shadowing links are not copied and are resolved again.
			/// </summary>
			protected void CopyBaseFrom( BasePurchase other )
			{
				id = other.id;
				item = other.item;
				quantity = other.quantity;
				icon = other.icon;
				consumable = other.consumable;
				validFrom = other.validFrom;
				validUntil = other.validUntil;
				shadows = other.shadows;
			}

			internal virtual void LoadFrom( Dictionary<string, object> dict )
			{
				id = JSONFields.GetString( dict, "id" );
				item = JSONFields.GetString( dict, "item" );
				quantity = JSONFields.GetInt( dict, "quantity" );
				icon = JSONFields.GetString( dict, "icon" );
				consumable = JSONFields.GetBool( dict, "consumable" );
				validFrom = JSONFields.GetDate( dict, "validFrom" );
				validUntil = JSONFields.GetDate( dict, "validUntil" );
				shadows = JSONFields.GetString( dict, "shadows" );
			}
		}

		/// <summary>
		/// A product of the store, bought with real money; price is the configured price in dollars.
		/// </summary>
		[Serializable]
		public class SystemPurchase : BasePurchase
		{
			public string sku;
			public float price;

			public SystemPurchase BaseProduct { get { return Shadowed as SystemPurchase; } }

			public void CopyFrom( SystemPurchase other )
			{
				CopyBaseFrom( other );
				sku = other.sku;
				price = other.price;
			}

			internal override void LoadFrom( Dictionary<string, object> dict )
			{
				base.LoadFrom( dict );
				sku = JSONFields.GetString( dict, "sku" );
				price = JSONFields.GetFloat( dict, "price" );
			}
		}

		/// <summary>
		/// A product bought with gold; price is in gold.
		/// </summary>
		[Serializable]
		public class ApplicationPurchase : BasePurchase
		{
			public int price;

			public ApplicationPurchase BaseProduct { get { return Shadowed as ApplicationPurchase; } }

			public void CopyFrom( ApplicationPurchase other )
			{
				CopyBaseFrom( other );
				price = other.price;
			}

			internal override void LoadFrom( Dictionary<string, object> dict )
			{
				base.LoadFrom( dict );
				price = JSONFields.GetInt( dict, "price" );
			}
		}

		/// <summary>
		/// The products of a reply, keyed by id; the reply's "purchases" is a list of objects.
		/// </summary>
		public class PurchasesResponse<T> : ResponseBase where T : BasePurchase, new()
		{
			public Dictionary<string, T> purchases = new Dictionary<string, T>();

			public override void LoadResponse()
			{
				foreach ( Dictionary<string, object> dict in JSONFields.GetObjects( DecodedJSON, "purchases" ) )
				{
					T purchase = new T();
					purchase.LoadFrom( dict );
					if ( !string.IsNullOrEmpty( purchase.id ) )
						purchases[purchase.id] = purchase;
				}
			}
		}

		public class GetSystemPurchasesResponse : PurchasesResponse<SystemPurchase>
		{
		}

		public class GetApplicationPurchasesResponse : PurchasesResponse<ApplicationPurchase>
		{
		}

		public static HTTPRequest GetSystemPurchases( ResponseDelegate<GetSystemPurchasesResponse> callback )
		{
			return SDK.Request<GetSystemPurchasesResponse>( "/purchases/system", HTTPMethods.Post, new RequestData(), callback );
		}

		public static HTTPRequest GetApplicationPurchases( ResponseDelegate<GetApplicationPurchasesResponse> callback )
		{
			return SDK.Request<GetApplicationPurchasesResponse>( "/purchases/application", HTTPMethods.Post, new RequestData(), callback );
		}
	}
}
