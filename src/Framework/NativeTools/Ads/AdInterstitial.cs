using UnityEngine;

namespace DorreMex.Framework.NativeTools.Ads
{
	public class AdInterstitial : BaseAd
	{
		private int m_Count;		// Interstitials kept loaded ahead, at least one
		private int m_LoadedCount;
		private bool m_ShowWhenReady;

		public AdInterstitial( int count )
		{
			m_Count = Mathf.Max( 1, count );
		}

		public override void Load()
		{
			if( m_LoadInProgress || m_LoadedCount >= m_Count )
				return;

			m_LoadInProgress = true;
			GoogleMobileAd.LoadInterstitialAd( OnLoaded );
		}

		// Drops the loaded interstitials for fresh ones
		public override void Refresh()
		{
			m_LoadedCount = 0;
			m_Ready = false;
			Load();
		}

		public override void Show()
		{
			if( !m_Ready )
			{
				m_ShowWhenReady = true;
				Load();
				return;
			}

			GoogleMobileAd.ShowInterstitialAd();
			m_LoadedCount--;
			m_Ready = m_LoadedCount > 0;
			Load();
		}

		// An interstitial closes itself; only a pending show is dropped
		public override void Hide()
		{
			m_ShowWhenReady = false;
		}

		private void OnLoaded( bool success )
		{
			m_LoadInProgress = false;

			if( !success )
			{
				WaitForNextRequest();
				return;
			}

			m_LoadedCount++;
			m_Ready = true;

			if( m_ShowWhenReady )
			{
				m_ShowWhenReady = false;
				Show();
			}
			else
			{
				Load();
			}
		}
	}
}
