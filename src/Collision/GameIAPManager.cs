/*
 * Reacts to in-app purchase outcomes reported by the IAPManager base class. Each outcome hides the
 * UI filter and shows a native popup describing the result. Awake caches the NativeToolsHelper and
 * AdManager found on the same GameObject, and the callbacks rely on them, so Awake must have run
 * before any callback arrives. A successful purchase or restore of the "removeads" product tells
 * AdManager to remove ads. Failure reasons and restore results each map to their own message.
 */
namespace DorreMex.Collision
{
    using UnityEngine.Purchasing;
    
    using Framework.NativeTools;
    using Framework.NativeTools.Ads;
    using Framework.PatternsAndStructures;
    
    public class GameIAPManager : IAPManager<GameIAPManager>
    {
        /// <summary>
        /// Both references stay null until Awake, and the callbacks dereference them without
        /// checks.
        /// </summary>
        private NativeToolsHelper m_NativeToolsHelper = null;
        private AdManager m_AdManager = null;
            
        public void Awake()
        {
            m_NativeToolsHelper = GetComponent<NativeToolsHelper>();
            m_AdManager = GetComponent<AdManager>();
        }
        
        protected override void OnPurchaseSuccess(Product product, bool isRestore)
        {
            // The filter is hidden first, for every product, so it is cleared even when the
            // product id is not handled below.
            UIBehaviour.Instance.HideFilter();
            
            // Only the "removeads" product has an effect; any other successful product shows no
            // popup.
            if (product.definition.id == "removeads")
            {
                m_AdManager.RemoveAds();
                
                // isRestore only changes the popup wording, since ads are removed in both cases.
                if (!isRestore)
                    m_NativeToolsHelper.ShowMessagePopup("Purchase success", "All ads are now removed from the game. Thank you for your support!", "OK");
                else
                  m_NativeToolsHelper.ShowMessagePopup("Restore success", "Your previous purchase has been restored. All ads are removed from the game.", "OK");
            }
        }
        
        protected override void OnPurchaseFailed(PurchaseFailureReason reason)
        {
            UIBehaviour.Instance.HideFilter();
            // Each failure reason gets its own message. A reason not listed here shows no popup,
            // though the filter has already been hidden.
            switch (reason)
            {
                case PurchaseFailureReason.PurchasingUnavailable:
                    m_NativeToolsHelper.ShowMessagePopup("Purchase failed", "Sorry, the purchasing is currently unavailable. Please try again later.", "OK");
                    break;
                case PurchaseFailureReason.ExistingPurchasePending:
                    m_NativeToolsHelper.ShowMessagePopup("Purchase failed", "A purchasing was already in progress when this purchase was requested.", "OK");
                    break;
                case PurchaseFailureReason.ProductUnavailable:
                    m_NativeToolsHelper.ShowMessagePopup("Purchase failed", "The requested product is unavailable.", "OK");
                    break;
                case PurchaseFailureReason.SignatureInvalid:
                    m_NativeToolsHelper.ShowMessagePopup("Purchase failed", "The validation of your receipt has failed.", "OK");
                    break;
                case PurchaseFailureReason.UserCancelled:
                    m_NativeToolsHelper.ShowMessagePopup("Purchase failed", "Purchase was cancelled.", "OK");
                    break;
                case PurchaseFailureReason.PaymentDeclined:
                    m_NativeToolsHelper.ShowMessagePopup("Purchase failed", "Your payment method was refused.", "OK");
                    break;
                case PurchaseFailureReason.Unknown: 
                    m_NativeToolsHelper.ShowMessagePopup("Purchase failed", "An unknown error has occured. Please try again later and contact our support if the problem persists.", "OK");
                    break;
            }
        }
        
        /// <summary>
        /// productRestoredCount is only consulted when the result is OK.
        /// </summary>
        protected override void OnRestorePurchase(IAPManager<GameIAPManager>.RestorePurchaseResult result, int productRestoredCount)
        {
            UIBehaviour.Instance.HideFilter();
            switch (result)
            {
                case IAPManager<GameIAPManager>.RestorePurchaseResult.NotInitialized:
                    m_NativeToolsHelper.ShowMessagePopup("Restore purchases failed", "The purchasing system has not been correctly initialized. Please check your internet connection and try again.", "OK");
                    break;
                case IAPManager<GameIAPManager>.RestorePurchaseResult.CouldNotVerify:
                    m_NativeToolsHelper.ShowMessagePopup("Restore purchases failed", "We could not verify your purchases. Please check your internet connection and try again.", "OK");
                    break;
                case IAPManager<GameIAPManager>.RestorePurchaseResult.UnsupportedPlatform:
                    m_NativeToolsHelper.ShowMessagePopup("Restore purchases failed", "The platform you are using is not supporting restore purchases.", "OK");
                    break;

                case IAPManager<GameIAPManager>.RestorePurchaseResult.OK:
                    // An OK restore that brought back no product is reported to the player as a
                    // failure with a no-purchases message.
                    if (productRestoredCount == 0)
                        m_NativeToolsHelper.ShowMessagePopup("Restore purchases failed", "We could not find purchases linked to this account.", "OK");
                    else
                        m_NativeToolsHelper.ShowMessagePopup("Restore purchases success", "All products restored!", "OK");
                    break;
            }
        }
    }
}
