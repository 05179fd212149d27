/*
 * Gathers the game's native-platform actions on top of NativeToolsManager: purchase and restore
 * popups, the rate-the-app flow, screenshot sharing and opening the mail composer or a website.
 * Rating answers are logged as a GameRated analytics event whose Answer value encodes the choice.
 * Every answer except "later" marks the game as rated in PlayerProfile. Sharing logs a Share event
 * and starts a full-screen screenshot coroutine. Its callback shows the UI filter, calls Share
 * with a formatted message, then hides the filter after two real-time seconds.
 */
namespace DorreMex.Collision
{
    using UnityEngine;
    using UnityEngine.Analytics;
    using UnityEngine.Purchasing;
    using DorreMex.Framework.Math;
    using DorreMex.Framework.NativeTools.Ads;
    using DorreMex.Framework.NativeTools;
    using DorreMex.Framework.PatternsAndStructures;
    using DorreMex.Framework.Rendering;
    using System.Collections;
    using System.Collections.Generic;
    
    using WWW = UnityEngine.WWW;
    
    public class NativeToolsHelper : NativeToolsManager<NativeToolsHelper>
    {
        /// <summary>
        /// These event names are shared by the rating callbacks and both share methods.
        /// </summary>
        private const string c_Analytics_GameRated = "GameRated";
        private const string c_Analytics_Share     = "Share";
        
        private const string c_iTunesAppID     = "YOUR_ITUNES_APP_ID";
        private const string c_PlayStoreAppID  = "YOUR_PLAY_STORE_APP_ID";
        private const string c_iTunesAppURL    = "http://apps.studio.example/ios";
        private const string c_PlayStoreAppUrl = "http://apps.studio.example/android";
        
        /// <summary>
        /// In the game message, {0} receives the store URL; in the score message, {0} is the
        /// current score and {1} the store URL.
        /// </summary>
        private const string c_ShareGameMessage  = "I discovered #HappySliders ! Come check out this game: {0}";
        private const string c_ShareScoreMessage = "I have scored {0} in #HappySliders ! Can you beat me? {1}";
        
        public void ShowPurchaseOKPopup(Product product)
        {
            // The callback starts as a no-op so the popup always receives one. For "removeads" it
            // is replaced by RemoveAds from the AdManager on this GameObject and handed to the
            // popup.
            System.Action callback = () => {};
            
            if (product.definition.id == "removeads")
                callback = GetComponent<AdManager>().RemoveAds;
            
            ShowMessagePopup("Purchase Completed", "Thank you for your support!", "OK", callback);
            UIBehaviour.Instance.HideFilter();
        }
            
        public void ShowPurchaseNOKPopup()
        {
            ShowMessagePopup("Purchase Failed", "Something went wrong... Please check your internet connection and try again", "OK");
            UIBehaviour.Instance.HideFilter();
        }
        
        public void ShowRestorePurchasesPopup(bool result)
        {
            if (result)
                ShowMessagePopup("Restore suceeded", "Your products have been successfully restored", "OK");
            else
                ShowMessagePopup("Restore failed", "Something went wrong... Please check your internet connection and try again. ", "OK");
        }
        
        public void ShowRateAppPopup()
        {
            // The Play Store URL is used as the store link whatever the platform.
            string storeUrl = c_PlayStoreAppUrl;
            
            ShowRateAppPopup(
                "Help us improve the game!",
                "Do you like our game? It would be of great help if you rated our game.",
                storeUrl,
                RatedCallback,
                LaterCallback,
                NotRatedCallback);
        }
        
        /// <summary>
        /// The rating flow sends Answer 1 for rated, 0 for later and -1 for declined, while Rate
        /// sends 10.
        /// </summary>
        private void RatedCallback()
        {
            Analytics.CustomEvent(
                c_Analytics_GameRated,
                new Dictionary<string, object>
            {
                {
                    "Answer",
                    1
                }
            });
            PlayerProfile.Instance.HasRatedGame();
        }
            
        /// <summary>
        /// Unlike the other answers, "later" does not call HasRatedGame, so ShouldAskToRate keeps
        /// its value.
        /// </summary>
        private void LaterCallback()
        {
            Analytics.CustomEvent(
                c_Analytics_GameRated,
                new Dictionary<string, object>
            {
                {
                    "Answer",
                    0
                }
            });
        }
        
        /// <summary>
        /// Declining still calls HasRatedGame, which clears ShouldAskToRate just as rating does.
        /// </summary>
        private void NotRatedCallback()
        {
            Analytics.CustomEvent(
                c_Analytics_GameRated,
                new Dictionary<string, object>
            {
                {
                    "Answer",
                    -1
                }
            });
            PlayerProfile.Instance.HasRatedGame();
        }
        
        /// <summary>
        /// Marks the game as rated and logs Answer 10, then opens the store page through a market:
        /// URI built from the Play Store app id.
        /// </summary>
        public void Rate()
        {
            PlayerProfile.Instance.HasRatedGame();
            
            Analytics.CustomEvent(
                c_Analytics_GameRated,
                new Dictionary<string, object>
            {
                {
                    "Answer",
                    10
                }
            });

            
            string storeUrl = string.Format("market://details?id={0}", c_PlayStoreAppID);
            
            Application.OpenURL(storeUrl);
        }
        
        public void ShareGame()
        {
            Analytics.CustomEvent(c_Analytics_Share);
            // The screenshot is taken at the current screen size by reading the screen into a
            // texture. Sharing continues in ShareGameScreenshotCallback once the coroutine hands
            // back the texture.
            StartCoroutine(ScreenshotHelper.TakeScreenshot(
                new IntVector2(Screen.width, Screen.height),
                ScreenshotHelper.ScreenshotMethod.ReadScreenToTexture,
                ShareGameScreenshotCallback));
        }
        
        public void ShareScreenshot()
        {
            Analytics.CustomEvent(c_Analytics_Share);
            // This uses the same capture as ShareGame, but its callback builds the score message.
            StartCoroutine(ScreenshotHelper.TakeScreenshot(
                new IntVector2(Screen.width, Screen.height),
                ScreenshotHelper.ScreenshotMethod.ReadScreenToTexture,
                ShareGameOverScreenshotCallback));
        }
        
        private void ShareGameScreenshotCallback(Texture2D screenshot)
        {
            UIBehaviour.Instance.ShowFilter();
            Share(string.Format(c_ShareGameMessage, c_PlayStoreAppUrl), screenshot);
            // The filter stays up for two seconds measured with WaitForSecondsRealtime, so
            // Time.timeScale does not stretch or freeze the wait.
            StartCoroutine(HideFilter());
        }
        
        private void ShareGameOverScreenshotCallback(Texture2D screenshot)
        {
            UIBehaviour.Instance.ShowFilter();
            // CurrentScore is read when the screenshot arrives, not when sharing was requested.
            Share(string.Format(c_ShareScoreMessage, ApplicationController.Instance.CurrentScore.ToString(), c_PlayStoreAppUrl), screenshot);
            StartCoroutine(HideFilter());
        }
        
        private IEnumerator HideFilter()
        {
            yield return new WaitForSecondsRealtime(2);
            UIBehaviour.Instance.HideFilter();
        }
        
        public void ContactMail()
        {
            string email   = "contact@studio.example";
            // Subject and body are escaped so spaces and newlines survive inside the mailto query.
            string subject = MyEscapeURL("Question about Happy Sliders");
            string body    = MyEscapeURL("\n\nSent from the Happy Sliders application");
            Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
        }
        
        private string MyEscapeURL(string url)
        {
            return WWW.EscapeURL(url).Replace("+", "%20");
        }
        
        public void OpenWebsite()
        {
            Application.OpenURL("http://www.studio.example");
        }
    }
}
