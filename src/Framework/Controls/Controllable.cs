/*
 * Tracks each press by input id from NotifyInputPressed to NotifyInputReleased and decides whether
 * it became a swipe or a tap. With swipe-on-move, moves and holds test for a swipe as the press
 * goes; otherwise only the release tests it. A swipe needs the squared travel in centimetres, from
 * screen dpi, to reach the threshold within the time limit, and fires at most once per press.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorreMex.Framework.Controls {

	// Turns raw inputs into gestures: a press travelling far enough soon enough is one swipe,
	// a press released without a swipe is a tap.
	public abstract class Controllable : IControllable {

		private const float c_CmPerInch		= 2.54f;

		private class Press {
			public Vector2	m_StartPosition;
			public float	m_StartTime;
			public bool		m_Swiped;
		}

		private Dictionary<int, Press>	m_Presses				= new Dictionary<int, Press>();

		/// <summary>
		/// Squared so no square root is taken; a 2 cm minimum is passed as 4.
		/// </summary>
		private float					m_MinCmDistanceSqr;
		private float					m_TimeThreshold;
		private bool					m_SwipeOnMove;

		///////////////////////////////////////////////////////////////////////

		#region Initializations

		public void SetSwipeThresholds( float minCmDistanceSqr, float timeThreshold, bool swipeOnMove ) {
			m_MinCmDistanceSqr		= minCmDistanceSqr;
			m_TimeThreshold			= timeThreshold;
			m_SwipeOnMove			= swipeOnMove;
		}
		#endregion


		#region Gestures

		public virtual void NotifySwipeInput( Vector2 move ) {
		}

		public virtual void NotifyTapInput( Vector2 position ) {
		}
		#endregion


		#region Inputs

		public void ResetInputs() {
			m_Presses.Clear();
		}

		public void NotifyInputPressed( int inputId, Vector2 position, float timeStamp ) {
			m_Presses[inputId]		= new Press { m_StartPosition = position, m_StartTime = timeStamp };
		}

		public void NotifyInputMoved( int inputId, Vector2 position, float timeStamp ) {
			if( m_SwipeOnMove )
				TrySwipe( inputId, position, timeStamp );
		}

		public void NotifyInputHeld( int inputId, Vector2 position, float timeStamp ) {
			if( m_SwipeOnMove )
				TrySwipe( inputId, position, timeStamp );
		}

		public void NotifyInputReleased( int inputId, Vector2 position, float timeStamp ) {
			Press press;
			if( !m_Presses.TryGetValue( inputId, out press ) )
				return;

			if( !m_SwipeOnMove )
				TrySwipe( inputId, position, timeStamp );
			// TrySwipe sets m_Swiped on this same Press object, so a swipe found on release
			// suppresses the tap.
			if( !press.m_Swiped )
				NotifyTapInput( position );

			// Dropping the press keeps a later press on the same id from reusing its state.
			m_Presses.Remove( inputId );
		}

		private void TrySwipe( int inputId, Vector2 position, float timeStamp ) {
			Press press;
			if( !m_Presses.TryGetValue( inputId, out press ) || press.m_Swiped || timeStamp - press.m_StartTime > m_TimeThreshold )
				return;

			Vector2 move			= position - press.m_StartPosition;
			float pixelsPerCm		= Screen.dpi / c_CmPerInch;
			// With dpi 254 there are 100 pixels per cm; a move of (300, 400) gives (90000 +
			// 160000) / 10000 = 25 cm².
			float cmDistanceSqr		= ( move.x * move.x + move.y * move.y ) / ( pixelsPerCm * pixelsPerCm );

			if( cmDistanceSqr >= m_MinCmDistanceSqr ) {
				press.m_Swiped		= true;
				NotifySwipeInput( move );
			}
		}
		#endregion
	}
}
