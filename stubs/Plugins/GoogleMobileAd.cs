// Stand-in for the Google Mobile Ads plug-in: a plain ad network that loads at once once inited and prints what it shows.
using System;
using UnityEngine;

public enum GADBannerSize { BANNER }

public static class GoogleMobileAd
{
	public static bool IsInited;

	public static void Init()
	{
		IsInited = true;
	}

	public static GoogleMobileAdBanner CreateAdBanner( TextAnchor anchor, GADBannerSize size )
	{
		return new GoogleMobileAdBanner( anchor, size );
	}

	// Reports at once: loaded, or failed when the network is not inited.
	public static void LoadInterstitialAd( Action<bool> onLoaded )
	{
		onLoaded( IsInited );
	}

	public static void ShowInterstitialAd()
	{
		Debug.Log( "[Ad] interstitial shown" );
	}
}

public class GoogleMobileAdBanner
{
	private TextAnchor m_Anchor;
	private GADBannerSize m_Size;
	private bool m_Visible;

	public GoogleMobileAdBanner( TextAnchor anchor, GADBannerSize size )
	{
		m_Anchor = anchor;
		m_Size = size;
	}

	// Loads a new ad into the banner; reports at once, failed when the network is not inited.
	public void Load( Action<bool> onLoaded )
	{
		onLoaded( GoogleMobileAd.IsInited );
	}

	public void Show()
	{
		m_Visible = true;
		Debug.Log( "[Ad] banner shown at " + m_Anchor + " (" + m_Size + ")" );
	}

	public void Hide()
	{
		if( m_Visible )
			Debug.Log( "[Ad] banner hidden" );
		m_Visible = false;
	}
}
