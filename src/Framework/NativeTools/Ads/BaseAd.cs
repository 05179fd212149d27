/*
 * Base class for ad types that retry requests on a timer. WaitForNextRequest starts a ten-second
 * countdown. The owner's per-frame Update runs the countdown down while no load is in progress,
 * then calls Refresh if an ad is ready or Load if not.
 */
using UnityEngine;

namespace DorreMex.Framework.NativeTools.Ads
{
	public abstract class BaseAd
	{
		private const float c_TimeBetweenRequests = 10.0f;

		protected bool m_Ready;
		protected bool m_LoadInProgress; // Wait for real result to remove block to allow a new request

		private float m_RequestClock;

		public abstract void Load();
		public abstract void Refresh();
		public abstract void Show();
		public abstract void Hide();

		public void Update()
		{
			if( !m_LoadInProgress && m_RequestClock > 0.0f )
			{
				m_RequestClock -= Time.deltaTime;

				if( m_RequestClock <= 0.0f )
				{
					LoadOrRefresh();
				}
			}
		}

		protected void WaitForNextRequest()
		{
			m_RequestClock = c_TimeBetweenRequests;
		}

        protected void LoadOrRefresh()
        {
            if( m_Ready )
                Refresh();
            else
                Load();
        }
	}
}
