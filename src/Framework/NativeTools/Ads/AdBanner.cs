/*
 * Banner ad wrapper keeping one load at a time through BaseAd's m_LoadInProgress and m_Ready. Show
 * before loading remembers the request and loads, and OnLoaded shows the banner when that load
 * succeeds; a failed load clears ready and calls WaitForNextRequest.
 */
using UnityEngine;

namespace DorreMex.Framework.NativeTools.Ads
{
	public class AdBanner : BaseAd
	{
		private GoogleMobileAdBanner m_Banner;
		private bool m_ShowWhenReady;

		public AdBanner( TextAnchor anchor, GADBannerSize size )
		{
			m_Banner = GoogleMobileAd.CreateAdBanner( anchor, size );
		}

		public override void Load()
		{
			if( m_Ready || m_LoadInProgress )
				return;

			m_LoadInProgress = true;
			m_Banner.Load( OnLoaded );
		}

		public override void Refresh()
		{
			// Unlike Load, reloads even when a banner is ready.
			if( m_LoadInProgress )
				return;

			m_LoadInProgress = true;
			m_Banner.Load( OnLoaded );
		}

		public override void Show()
		{
			if( m_Ready )
			{
				m_Banner.Show();
			}
			else
			{
				m_ShowWhenReady = true;
				Load();
			}
		}

		public override void Hide()
		{
			m_ShowWhenReady = false;
			m_Banner.Hide();
		}

		private void OnLoaded( bool success )
		{
			m_LoadInProgress = false;
			m_Ready = success;

			if( !success )
			{
				WaitForNextRequest();
			}
			else if( m_ShowWhenReady )
			{
				m_ShowWhenReady = false;
				m_Banner.Show();
			}
		}
	}
}
