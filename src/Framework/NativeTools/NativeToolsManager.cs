/*
 * Gives one singleton access to native popups, sharing, a loader overlay and URL opening. Each
 * call goes to a platform implementation chosen when the object is constructed: iOS and Android
 * players get their native versions, and every other platform gets the PC version. The overloads
 * that take separate Action callbacks wrap them into a single MNDialogResult handler before
 * delegating. The message overload without a callback passes an empty delegate, so the
 * implementations always receive a callback.
 */
using UnityEngine;
using DorreMex.Framework.PatternsAndStructures;
using System;

namespace DorreMex.Framework.NativeTools
{
    public class NativeToolsManager<T>: SingletonMonoBehaviour<T>
        where T: MonoBehaviour
    {
        private INativeToolsManager m_PlatformNativeToolsManager;

        public NativeToolsManager()
        {
            // Chosen from Application.platform, so the editor and desktop players both get the PC
            // implementation.
            m_PlatformNativeToolsManager = Application.platform == RuntimePlatform.IPhonePlayer ? new NativeToolsManageriOS()
                : Application.platform == RuntimePlatform.Android ? new NativeToolsManagerAndroid() : new NativeToolsManagerPC();
        }

        public void ShowMessagePopup(string title, string message, string ok)
        {
            m_PlatformNativeToolsManager.ShowMessagePopup(title, message, ok, delegate() { });
        }

        public void ShowMessagePopup(string title, string message, string ok, Action callback)
        {
            m_PlatformNativeToolsManager.ShowMessagePopup(title, message, ok, callback);
        }

        public void ShowDialogPopup(string title, string message, string yes, string no, Action<MNDialogResult> callbacks)
        {
            m_PlatformNativeToolsManager.ShowDialogPopup(title, message, yes, no, callbacks);
        }

        public void ShowDialogPopup(string title, string message, string yes, string no, Action callbackYes, Action callbackNo)
        {
            // Any result other than YES runs callbackNo.
            Action<MNDialogResult> result = (r) =>
            {
                switch(r)
                {
                    case MNDialogResult.YES: callbackYes(); break;
                    default: callbackNo(); break;
                }
            };

            ShowDialogPopup(title, message, yes, no, result);

        }

        public void ShowRateAppPopup(string title, string message, string appID, Action<MNDialogResult> callbacks)
        {
            m_PlatformNativeToolsManager.ShowRateAppPopup(title, message, appID, callbacks);
        }

        public void ShowRateAppPopup(string title, string message, string appID, Action callbackRated, Action callbackLater, Action callbackNotRated)
        {
            // Results other than RATED, NO_THANKS and REMIND run no callback. REMIND maps to
            // callbackLater.
            Action<MNDialogResult> result = (r) =>
            {
                switch(r)
                {
                    case MNDialogResult.RATED:      callbackRated(); break;
                    case MNDialogResult.NO_THANKS:  callbackNotRated(); break;
                    case MNDialogResult.REMIND:     callbackLater(); break;
                }
            };

            ShowRateAppPopup(title, message, appID, result);
        }

        public void Share(string message, Texture2D texture)
        {
            m_PlatformNativeToolsManager.Share(message, texture);
        }

        public void ShowLoaderPopup(string title, string message)
        {
            m_PlatformNativeToolsManager.ShowLoaderPopup(title, message);
        }

        public void HideLoaderPopup()
        {
            m_PlatformNativeToolsManager.HideLoaderPopup();
        }

        /// <summary>
        /// Calls Unity directly and does not go through the platform implementation.
        /// </summary>
        public void OpenURL(string URL)
        {
            Application.OpenURL(URL);
        }
    }
}
