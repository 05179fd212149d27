/*
 * Implementation for platforms without native popups. Dialogs complete synchronously with fixed
 * results, YES for dialogs and RATED for rate prompts, so calling code continues as if the user
 * accepted. Share and loader calls do nothing.
 */
using UnityEngine;
using System;

namespace DorreMex.Framework.NativeTools
{
    public class NativeToolsManagerPC: INativeToolsManager
    {
        public void ShowMessagePopup(string title, string message, string ok, Action callback)
        {
            callback();
        }

        public void ShowDialogPopup(string title, string message, string yes, string no, Action<MNDialogResult> callbacks)
        {
			callbacks(MNDialogResult.YES);
        }

        public void ShowRateAppPopup(string title, string message, string appID, Action<MNDialogResult> callbacks)
        {
			callbacks(MNDialogResult.RATED);
        }

        public void Share(string message, Texture2D texture)
        {
        }

        public void ShowLoaderPopup(string title, string message)
        {
        }

        public void HideLoaderPopup()
        {
        }
    }
}
