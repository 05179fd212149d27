// Stand-in for the native pop-ups plug-in: popups are printed and stay open until the host answers one.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum MNDialogResult { YES, NO, RATED, REMIND, NO_THANKS }

public abstract class MNPopup
{
	public static List<MNPopup> Open = new List<MNPopup>();

	public string Title, Message;
	public string[] Buttons;

	protected MNPopup( string title, string message, params string[] buttons )
	{
		Title = title;
		Message = message;
		Buttons = buttons;
	}

	protected void Show()
	{
		Open.Add( this );
		Debug.Log( "[Popup] " + Title + " | " + Message + " | " + string.Join( ", ", Buttons ) );
	}

	// Answers the newest open popup with the button of that title.
	public static bool Answer( string button )
	{
		// On a device a person taps a native button; here the host answers only the newest popup,
		// matching the title without regard to case, and a title it lacks leaves the popup open.
		if( Open.Count == 0 )
			return false;

		MNPopup popup = Open[Open.Count - 1];
		int index = Array.FindIndex( popup.Buttons, b => string.Equals( b, button, StringComparison.OrdinalIgnoreCase ) );
		if( index < 0 )
			return false;

		Open.Remove( popup );
		popup.Complete( index );
		return true;
	}

	protected abstract void Complete( int button );
}

public class MobileNativeMessage : MNPopup
{
	public Action OnComplete;

	public MobileNativeMessage( string title, string message, string ok ) : base( title, message, ok )
	{
		Show();
	}

	protected override void Complete( int button )
	{
		OnComplete?.Invoke();
	}
}

public class MobileNativeDialog : MNPopup
{
	public Action<MNDialogResult> OnComplete;

	public MobileNativeDialog( string title, string message, string yes, string no ) : base( title, message, yes, no )
	{
		Show();
	}

	protected override void Complete( int button )
	{
		OnComplete?.Invoke( button == 0 ? MNDialogResult.YES : MNDialogResult.NO );
	}
}

public class MobileNativeRateUs : MNPopup
{
	public Action<MNDialogResult> OnComplete;

	private string m_Url;

	public MobileNativeRateUs( string title, string message ) : base( title, message, "Rate", "Later", "No thanks" )
	{
	}

	public void SetAndroidAppUrl( string url )
	{
		m_Url = url;
	}

	public void SetAppleId( string appleId )
	{
		m_Url = "itms-apps://itunes.apple.com/app/id" + appleId;
	}

	public void Start()
	{
		Show();
	}

	protected override void Complete( int button )
	{
		if( button == 0 && m_Url != null )
			Application.OpenURL( m_Url );

		OnComplete?.Invoke( button == 0 ? MNDialogResult.RATED : button == 1 ? MNDialogResult.REMIND : MNDialogResult.NO_THANKS );
	}
}

public static class MNP
{
	public static bool PreloaderShown { get; private set; }

	public static void ShowPreloader( string title, string message )
	{
		PreloaderShown = true;
		Debug.Log( "[Popup] " + title + " | " + message + " | (preloader)" );
	}

	public static void HidePreloader()
	{
		PreloaderShown = false;
		Debug.Log( "[Popup] preloader hidden" );
	}
}
