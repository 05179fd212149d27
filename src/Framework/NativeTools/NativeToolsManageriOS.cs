/*
 * iOS implementation of the native tools interface. It matches the Android one except that the
 * rate prompt takes an Apple id and sharing goes through IOSSocialManager. Popup objects receive
 * the caller's callback on OnComplete, and only the rate prompt is started explicitly.
 */
using UnityEngine;
using System;

namespace DorreMex.Framework.NativeTools
{
    public class NativeToolsManageriOS: INativeToolsManager
    {
        public void ShowMessagePopup(string title, string message, string ok, Action callback)
        {
            MobileNativeMessage msg = new MobileNativeMessage( title, message, ok );
            msg.OnComplete = callback;
        }

        public void ShowDialogPopup(string title, string message, string yes, string no, Action<MNDialogResult> callbacks)
        {
            MobileNativeDialog dlg = new MobileNativeDialog( title, message, yes, no );
            dlg.OnComplete = callbacks;
        }

        public void ShowRateAppPopup(string title, string message, string appID, Action<MNDialogResult> callbacks)
        {
            MobileNativeRateUs rateUs = new MobileNativeRateUs( title, message );

            // appID is used here as the Apple id, while the Android version passes the same
            // argument as the app URL.
            rateUs.SetAppleId( appID );
            rateUs.OnComplete += callbacks;

            rateUs.Start();
        }

        public void Share(string message, Texture2D texture)
        {
            IOSSocialManager.Instance.ShareMedia( message, texture );
        }

        public void ShowLoaderPopup(string title, string message)
        {
            MNP.ShowPreloader( title, message );
        }

        public void HideLoaderPopup()
        {
            MNP.HidePreloader();
        }
    }
}
