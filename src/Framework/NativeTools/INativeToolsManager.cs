using UnityEngine;
using DorreMex.Framework.PatternsAndStructures;
#if UNITY_ANDROID
using System;
#endif

namespace DorreMex.Framework.NativeTools
{
	public interface INativeToolsManager
	{
		// Dialog
		void ShowMessagePopup(string title, string message, string ok, System.Action callback);
		void ShowDialogPopup(string title, string message, string yes, string no, System.Action<MNDialogResult> callbacks);
		void ShowRateAppPopup(string title, string message, string appID, System.Action<MNDialogResult> callbacks); 

		// Share
		void Share(string message, Texture2D texture);

		// Loader
		void ShowLoaderPopup(string title, string message);
		void HideLoaderPopup();
	}
}
