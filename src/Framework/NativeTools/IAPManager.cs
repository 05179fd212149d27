/*
 * Wraps in-app purchasing as a singleton store listener, with subclasses reacting through three
 * abstract callbacks. Start builds a product configuration from the default catalog and begins
 * asynchronous initialisation. OnInitialized later stores the controller and the extension
 * provider, and buying or restoring works only after both are set. BuyProduct starts a purchase,
 * and its result arrives later in ProcessPurchase or OnPurchaseFailed. RestorePurchases runs on
 * Apple players only: it sets a flag so that each purchase replayed through ProcessPurchase is
 * counted and reported as a restore, and the restore callback then reports the total.
 */
using DorreMex.Framework.PatternsAndStructures;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace DorreMex.Framework.NativeTools
{
    public abstract class IAPManager<T>: SingletonMonoBehaviour<T>, IStoreListener
        where T: MonoBehaviour
    {
        private IStoreController m_StoreController;
        private IExtensionProvider m_StoreExtensionProvider;    

        /// <summary>
        /// True only between the start of an Apple restore and its completion callback.
        /// ProcessPurchase reads it to mark purchases as restored.
        /// </summary>
        private bool m_FromRestorePurchase;

        /// <summary>
        /// Number of purchases replayed during the current restore. It is reset when a restore
        /// starts and reported only when the restore succeeds.
        /// </summary>
        private int m_RestoredItemsCount;

        // Restore Purchase Result Codes
        public enum RestorePurchaseResult
        {
            NotInitialized,
            CouldNotVerify,
            UnsupportedPlatform,
            OK
        }

        protected abstract void OnPurchaseSuccess(Product product, bool isRestore);
        protected abstract void OnPurchaseFailed(PurchaseFailureReason reason);

        protected abstract void OnRestorePurchase(RestorePurchaseResult result, int productRestoredCount);

        public void Start()
        {
            InitializePurchasing();
        }

        public void InitializePurchasing()
        {
            // Repeat calls, such as the one from RestorePurchases, return here once the store
            // references have been stored.
            if (IsInitialized)
            {
                return;
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            var catalog = ProductCatalog.LoadDefaultCatalog();

            // A product with store-specific identifiers registers each identifier under its store
            // name. A product without them registers with its catalog id only.
            foreach(var product in catalog.allProducts)
            {
                if (product.allStoreIDs.Count > 0)
                {
                    var ids = new IDs();

                    foreach (var storeId in product.allStoreIDs)
                    {
                        ids.Add(storeId.id, storeId.store);
                    }

                    builder.AddProduct(product.id, product.type, ids);
                }
                else
                {
                    builder.AddProduct(product.id, product.type);
                }
            }

            // Completes asynchronously: OnInitialized or OnInitializeFailed on this object is
            // called later, so IsInitialized stays false until then.
            UnityPurchasing.Initialize(this, builder);
        }

        private bool IsInitialized
        {
            get
            {
                return m_StoreController != null && m_StoreExtensionProvider != null;
            }
        }

        // Restore purchases previously made by this customer.
        // Expected to be called at button press.
        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized)
            {
                // ... report the situation and stop restoring.
                InitializePurchasing();
                Debug.LogError("RestorePurchases FAIL. Not initialized.");
                OnRestorePurchase( RestorePurchaseResult.NotInitialized, 0 ); // Async, give time to try to init again
                return;
            }
    
            // If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer || 
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                m_FromRestorePurchase = true;
                m_RestoredItemsCount = 0;
                // Begin the request to the App Store to restore purchases.
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // Replayed purchases reach ProcessPurchase while the restore flag is set.
                // RestoreTransactions clears the flag and reports the outcome.
                apple.RestoreTransactions(RestoreTransactions);
            }
            else
            {
                Debug.LogError("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
                OnRestorePurchase( RestorePurchaseResult.UnsupportedPlatform, 0 );
            }
        }

        private void RestoreTransactions(bool result)
        {
            // Cleared first so that purchases arriving after the restore are reported as normal
            // purchases.
            m_FromRestorePurchase = false;
            if(result)
            {
                OnRestorePurchase(RestorePurchaseResult.OK, m_RestoredItemsCount);
            }
            else
            {
                // On failure the count is discarded and zero is reported.
                OnRestorePurchase(RestorePurchaseResult.CouldNotVerify, 0);
            }
        }

        public void BuyProduct(string productId)
        {
            if (IsInitialized)
            {
                var product = m_StoreController.products.WithID(productId);

                // WithID gives null for an unknown id. Both that case and a product the store
                // marks as unavailable are reported as ProductUnavailable.
                if (product != null && product.availableToPurchase)
                {
                    m_StoreController.InitiatePurchase(product);
                }
                else
                {
                    OnPurchaseFailed(PurchaseFailureReason.ProductUnavailable);
                }
            }
            else
            {
                OnPurchaseFailed(PurchaseFailureReason.PurchasingUnavailable);
            }
        }

        /// <summary>
        /// Keeps the first controller and provider it receives, so a later call after
        /// initialisation is ignored.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.
            if( !IsInitialized )
            {
                // Overall Purchasing system, configured with products for this application.
                m_StoreController = controller;
                // Store specific subsystem, for accessing device-specific store features.
                m_StoreExtensionProvider = extensions;
            }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogError("OnInitializeFailed InitializationFailureReason:" + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            // Example: a restore that replays two purchases calls OnPurchaseSuccess twice with
            // isRestore true, leaving the count at 2 for RestoreTransactions.
            if (m_FromRestorePurchase)
            {
                m_RestoredItemsCount++;
                OnPurchaseSuccess(args.purchasedProduct, true);
            }
            else
            {
                OnPurchaseSuccess(args.purchasedProduct, false);
            }

            // Complete tells the store the purchase is finished as soon as the subclass callback
            // returns, so the product has to be granted inside OnPurchaseSuccess.
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Listener entry point that drops the product and passes only the failure reason to the
        /// subclass hook.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            OnPurchaseFailed(failureReason);
        }
    }
}
