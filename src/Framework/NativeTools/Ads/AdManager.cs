/*
 * Manages banner and interstitial ads for a scene and respects a saved remove-ads flag. Awake
 * loads that flag first. If ads are not removed, it initialises GoogleMobileAd when needed,
 * creates an ad object for each enabled type and can load them at once. If ads are removed, it
 * disables the component instead. Update ticks each created ad so it can retry requests. The
 * public Load, Refresh, Show and Hide calls each go through one switch that does nothing once ads
 * are removed or when that ad type was never created. The int overloads let inspector-wired events
 * pass an AdType value.
 */
using UnityEngine;

using System.Collections.Generic;

using DorreMex.Framework.Save;
using DorreMex.Framework.EditorTools;

namespace DorreMex.Framework.NativeTools.Ads
{
    public class AdManager : MonoBehaviour
    {
        public enum AdType
        {
            Banner,
            Interstitial,
        }

        [Header("Config")]
        public bool m_LoadAtStartup;

        [Header("Banners")]
        public bool m_EnableBanners;

        [Header("Interstitial")]
        public bool m_EnableInterstitials;
        /// <summary>
        /// Passed straight to the AdInterstitial constructor and read only when interstitials are
        /// enabled.
        /// </summary>
        public int m_InterstitialCount;

        private AdBanner m_Banner;
        private AdInterstitial m_Interstitial;
        /// <summary>
        /// Created only in Awake when ads are not removed, so it stays null otherwise. Update
        /// depends on the component being disabled in that case.
        /// </summary>
        private List<BaseAd> m_EnabledAds;

        /// <summary>
        /// Objects deactivated once ads are removed, both at startup and through RemoveAds.
        /// RegisterNoAdsElements appends to this list at runtime.
        /// </summary>
        public List<GameObject> m_NoAdsElements;

        private BoolPlayerPrefsField m_AdsRemoved;

        public void Awake()
        {
            // Must run before the AdsRemoved check below, because AdsRemoved reads m_AdsRemoved,
            // which is null until LoadAdProfile creates it.
            LoadAdProfile();

            if(!AdsRemoved)
            {
                if(!GoogleMobileAd.IsInited)
                {
                    GoogleMobileAd.Init();
                }

                m_EnabledAds = new List<BaseAd>();

                if (m_EnableBanners)
                {
                    m_Banner = new AdBanner( TextAnchor.LowerCenter, GADBannerSize.BANNER );
                    m_EnabledAds.Add( m_Banner );

                    if ( m_LoadAtStartup )
                        LoadAd( AdType.Banner );
                }

                if (m_EnableInterstitials)
                {
                    m_Interstitial = new AdInterstitial( m_InterstitialCount);
                    m_EnabledAds.Add( m_Interstitial );

                    if ( m_LoadAtStartup )
                        LoadAd( AdType.Interstitial );
                }
            }
            else
            {
                // With ads removed no ad objects exist. Disabling the component stops Unity
                // calling Update, which would otherwise loop over the null list.
                enabled = false;
            }
        }

        public void Update()
        {
			// Update Ads
			for( int i = 0; i < m_EnabledAds.Count; i++ )
			{
				m_EnabledAds[i].Update();
			}
        }

        public bool AdsRemoved
        {
            get { return m_AdsRemoved.GetValue(); }
        }

        private void LoadAdProfile()
        {
            // Bound to the RemoveAds key, and Load reads the stored value before AdsRemoved is
            // first checked.
            m_AdsRemoved = new BoolPlayerPrefsField( "RemoveAds", false );
            m_AdsRemoved.Load();

            if( AdsRemoved )
            {
                RemoveNoAdsElements();
            }
        }

        /// <summary>
        /// Saves the remove-ads choice and deactivates the no-ads objects and the banner at once.
        /// Ad objects already created stay in the list, but every later Load, Refresh, Show or Hide
        /// call becomes a no-op through the AdsRemoved check.
        /// </summary>
        public void RemoveAds()
        {
            m_AdsRemoved.SetValue( true );
            m_AdsRemoved.Save( true );
            RemoveNoAdsElements();

            if( m_Banner != null )
            {
                // Hide is called directly rather than through HideAd, because HideAd returns early
                // now that AdsRemoved is true.
                m_Banner.Hide();
            }
        }

        public void RegisterNoAdsElements( GameObject o )
		{
			m_NoAdsElements.Add( o );
		}

		private void RemoveNoAdsElements()
		{
			for( int i = 0; i < m_NoAdsElements.Count; i++ )
			{
                m_NoAdsElements[i].SetActive( false );
			}
		}

        /// <summary>
        /// Does nothing for a type that was disabled in the inspector, since that type's ad field
        /// stays null.
        /// </summary>
        public void LoadAd( AdType adType )
        {
            if( !AdsRemoved )
            {
                switch(adType)
                {
                    case AdType.Banner:          if( m_Banner != null ) m_Banner.Load(); break;
                    case AdType.Interstitial:    if( m_Interstitial != null ) m_Interstitial.Load(); break;
                }
            }
        }

        public void RefreshAd( AdType adType )
        {
            if( !AdsRemoved )
            {
                switch( adType )
                {
                    case AdType.Banner:         if( m_Banner != null ) m_Banner.Refresh(); break;
                    case AdType.Interstitial:   if( m_Interstitial != null ) m_Interstitial.Refresh(); break;
                }
            }

        }

        public void ShowAd( AdType adType )
        {
            if( !AdsRemoved )
            {
                switch( adType )
                {
                    case AdType.Banner:         if( m_Banner != null ) m_Banner.Show(); break;
                    case AdType.Interstitial:   if( m_Interstitial != null ) m_Interstitial.Show(); break;
                }
            }
        }

        public void HideAd( AdType adType )
        {
            if( !AdsRemoved )
            {
                switch( adType )
                {
                    case AdType.Banner:         if( m_Banner != null ) m_Banner.Hide(); break;
                    case AdType.Interstitial:   if( m_Interstitial != null ) m_Interstitial.Hide(); break;
                }
            }
        }

        [EnumAction(typeof(AdType))]
        public void LoadAd( int adType )
        {
            // Casts the inspector integer to AdType. A value outside the enum matches no case, so
            // the call does nothing. The other three int overloads behave the same way.
            LoadAd( (AdType)adType );
        }

        [EnumAction(typeof(AdType))]
        public void RefreshAd( int adType )
        {
            RefreshAd( (AdType)adType );
        }

        [EnumAction(typeof(AdType))]
        public void ShowAd( int adType )
        {
            ShowAd( (AdType)adType );
        }

        [EnumAction(typeof(AdType))]
        public void HideAd( int adType )
        {
            HideAd( (AdType)adType );
        }
    }
}
