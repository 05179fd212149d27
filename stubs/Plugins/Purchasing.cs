// Stand-in for Unity IAP: a store that knows the catalog's products, declines every payment and restores nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine.Purchasing
{
	public enum ProductType { NonConsumable }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, Unknown }
	public enum PurchaseProcessingResult { Complete }
	public enum InitializationFailureReason { }

	public class ProductDefinition
	{
		public string id;
		public ProductType type;

		public ProductDefinition( string id, ProductType type )
		{
			this.id = id;
			this.type = type;
		}
	}

	public class Product
	{
		public ProductDefinition definition;
		/// <summary>
		/// Always true here; in Unity IAP the store sets it per product.
		/// </summary>
		public bool availableToPurchase = true;

		public Product( ProductDefinition definition )
		{
			this.definition = definition;
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;

		public PurchaseEventArgs( Product purchasedProduct )
		{
			this.purchasedProduct = purchasedProduct;
		}
	}

	public class ProductCollection
	{
		private List<Product> m_Products;

		public ProductCollection( List<Product> products )
		{
			m_Products = products;
		}

		public Product WithID( string id )
		{
			return m_Products.Find( p => p.definition.id == id );
		}
	}

	public interface IStoreListener
	{
		void OnInitialized( IStoreController controller, IExtensionProvider extensions );
		void OnInitializeFailed( InitializationFailureReason error );
		PurchaseProcessingResult ProcessPurchase( PurchaseEventArgs args );
		void OnPurchaseFailed( Product product, PurchaseFailureReason failureReason );
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase( Product product );
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>();
	}

	public interface IAppleExtensions
	{
		void RestoreTransactions( Action<bool> callback );
	}

	public class StandardPurchasingModule
	{
		private static StandardPurchasingModule s_Instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance()
		{
			return s_Instance;
		}
	}

	public class IDs
	{
		private Dictionary<string, string> m_IdByStore = new Dictionary<string, string>();

		public void Add( string id, string store )
		{
			m_IdByStore[store] = id;
		}
	}

	public class ConfigurationBuilder
	{
		internal List<Product> m_Products = new List<Product>();

		public static ConfigurationBuilder Instance( StandardPurchasingModule module )
		{
			return new ConfigurationBuilder();
		}

		public void AddProduct( string id, ProductType type )
		{
			m_Products.Add( new Product( new ProductDefinition( id, type ) ) );
		}

		// The store-specific ids are not needed: this store knows each product by its own id.
		public void AddProduct( string id, ProductType type, IDs storeIDs )
		{
			AddProduct( id, type );
		}
	}

	public class StoreID
	{
		public string id;
		public string store;
	}

	public class ProductCatalogItem
	{
		public string id;
		public ProductType type;
		public List<StoreID> allStoreIDs = new List<StoreID>();
	}

	public class ProductCatalog
	{
		public List<ProductCatalogItem> allProducts = new List<ProductCatalogItem>();

		// The catalog data file shipped beside the game.
		public static ProductCatalog LoadDefaultCatalog()
		{
			// Read from a JSON file beside the program, throwing if it is missing; Unity IAP loads
			// the catalog as a Resources asset.
			string json = File.ReadAllText( Path.Combine( AppContext.BaseDirectory, "Resources", "IAPProductCatalog.json" ) );
			JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
			options.Converters.Add( new JsonStringEnumConverter() );
			return JsonSerializer.Deserialize<ProductCatalog>( json, options );
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize( IStoreListener listener, ConfigurationBuilder builder )
		{
			Store store = new Store( listener, builder.m_Products );
			// Succeeds at once, within this call; Unity IAP initializes asynchronously and can
			// call OnInitializeFailed.
			listener.OnInitialized( store, store );
		}

		private class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			private IStoreListener m_Listener;

			public ProductCollection products { get; private set; }

			public Store( IStoreListener listener, List<Product> products )
			{
				m_Listener = listener;
				this.products = new ProductCollection( products );
			}

			public void InitiatePurchase( Product product )
			{
				Debug.Log( "[Purchase] " + product.definition.id + ": payment declined" );
				// Every purchase fails at once as declined, so ProcessPurchase is never called.
				m_Listener.OnPurchaseFailed( product, PurchaseFailureReason.PaymentDeclined );
			}

			public T GetExtension<T>()
			{
				return (T)(object)this;
			}

			public void RestoreTransactions( Action<bool> callback )
			{
				Debug.Log( "[Purchase] restore: no purchases found" );
				// Reports success with nothing restored; Unity IAP would first send each restored
				// purchase to ProcessPurchase.
				callback( true );
			}
		}
	}
}
